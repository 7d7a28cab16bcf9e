using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Numerics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{
    /// <summary>
    /// A converter for YODA memory map registers.
    /// </summary>
    internal class YodaRegisterFactory
    {
        /// <summary>
        /// These lists are cleared on each validation. Warnings are collected but never surfaced by
        /// this class.
        /// </summary>
        private readonly List<string> dataWarnings = new List<string>();
        private readonly List<string> dataErrors = new List<string>();

        /// <summary>
        /// Translates a register definition from a YODA memory map.
        /// </summary>
        /// <param name="register">The YODA level down definining a register.</param>
        /// <param name="addressOffset">The value to add to the register address to compute the real address.</param>
        /// <returns>A corresponding DPP register.</returns>
        public IRegister CreateRegister(ModuleMemoryMapRegisterMapRegister register, int addressOffset)
        {
            register.AssertParameterNotNull(nameof(register));

            // The offset is added before validation, so the range check applies to the final
            // address.
            var address = YodaValueConverter.ConvertYodaValueToDecimal(register.Address, nameof(register.Address)) + addressOffset;

            ValidateData(register, address);

            var resetValue = CheckForUnspecified(register.ResetValue, address);

            var defaultValue = resetValue.ParseNumber<BigInteger>();

            var width = YodaValueConverter.ConvertYodaValueToDecimal(register.Width, nameof(register.Width));

            return new Register(register.UID, register.SWName, width, address, defaultValue, register.SWDescription, register.SWDocumentation);
        }

        /// <summary>
        /// Creates a paged register.
        /// </summary>
        /// <returns>A corresponding DPP paged register.</returns>
        public IPagedRegister CreatePagedRegister(ModuleMemoryMapRegisterMapRegister register, int addressOffset)
        {
            register.AssertParameterNotNull(nameof(register));

            var address = YodaValueConverter.ConvertYodaValueToDecimal(register.Address, nameof(register.Address)) + addressOffset;

            ValidateData(register, address);

            var resetValue = CheckForUnspecified(register.ResetValue, address);

            var defaultValue = resetValue.ParseNumber<BigInteger>();

            var width = YodaValueConverter.ConvertYodaValueToDecimal(register.Width, nameof(register.Width));

            return new PagedRegister(register.UID, register.SWName, width, address, defaultValue, register.SWDescription, register.SWDocumentation);
        }

        /// <summary>
        /// Support case of reset values being defined as x or X in the YODA file.
        /// Logs a warning, and converts the input string to 0.
        /// </summary>
        /// <param name="value">The value to be evaluated.</param>
        /// <param name="address">The calculated address value for the YODA register (for reporting).</param>
        /// <returns>The value - 0 if initially set to x or X.</returns>
        private static string CheckForUnspecified(string value, int address)
        {
            var valueToReturn = value;
            // Only a lone x in either case counts as unspecified, so hex values with an 0x prefix are kept.
            if (value == "Unspecified" || value == "x" || value == "X")
            {
                TraceLogger.WriteLine($"The Yoda default value for register address {address.ToString()} is not specified and is substituted with '0'");
                valueToReturn = "0";
            }

            return valueToReturn;
        }

        private void ValidateData(ModuleMemoryMapRegisterMapRegister register, int address)
        {
            // Clearing first means each register reports only its own problems.
            dataWarnings.Clear();
            dataErrors.Clear();

            if(string.IsNullOrWhiteSpace(register.Name))
            {
                ReportDataWarning("Name is missing");

                // The placeholder is written back to the register object itself.
                register.Name = "Not set";
            }
            if(string.IsNullOrWhiteSpace(register.UID))
            {
                ReportDataError("UID is missing");
            }

            // Because address is an int, the upper bound can never trip. Only a negative sum is
            // caught.
            if (address < 0 || address > int.MaxValue)
            {
                ReportDataError($"address value: {address} is out of range.");
            }

            // All errors are collected first and then thrown together as one message.
            if (dataErrors.Any())
            {
                throw new InvalidDataException(string.Join(", ", dataErrors));
            }
        }
        private void ReportDataWarning(string warning)
        {
            dataWarnings.Add(warning);
        }
        private void ReportDataError(string error)
        {
            dataErrors.Add(error);
        }
    }
}

/*
 * Builds a RegisterMap from a YODA register map entry. The start address is the entry's address
 * plus the caller's offset, and the address width is 15 when none is given. Validation fills a
 * missing Name and SWName on the input object. It throws one InvalidDataException that joins all
 * errors found.
 */
using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Exceptions;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.Evaluation.MemoryMap.Yoda
{
    internal class YodaRegisterMapFactory
    {
        private readonly List<string> dataWarnings = new List<string>();
        private readonly List<string> dataErrors = new List<string>();

        /// <summary>
        /// Converts a YODA level down register map definition to a register map.
        /// </summary>
        /// <param name="registerMap">The level down register map to convert.</param>
        /// <returns>A corresponding DPP register map.</returns>
        public RegisterMap CreateRegisterMap(ModuleMemoryMapRegisterMap registerMap, int address)
        {
            var startAddress = YodaValueConverter.ConvertYodaValueToDecimal(registerMap.Address, nameof(registerMap.Address)) + address;
            // Only a null or empty width takes the default of 15. Any other text goes to the
            // converter.
            var addressWidth = string.IsNullOrEmpty(registerMap.AddressWidth) ? 15 : YodaValueConverter.ConvertYodaValueToDecimal(registerMap.AddressWidth, nameof(registerMap.AddressWidth));

            // Runs after the address is computed because the range check needs the summed value.
            ValidateData(registerMap, startAddress);

            return new RegisterMap(registerMap.UID, registerMap.SWName, startAddress, addressWidth);
        }

        private void ValidateData(ModuleMemoryMapRegisterMap registerMap, int address)
        {
            // Cleared on each call, so messages from a previously converted map do not carry over.
            dataWarnings.Clear();
            dataErrors.Clear();

            if (registerMap == null)
            {
                ReportDataError("registerMap is missing");
            }
            else
            {
                if (string.IsNullOrWhiteSpace(registerMap.Name))
                {
                    ReportDataWarning("Name is missing");

                    registerMap.Name = "Not set";
                }
                if (string.IsNullOrWhiteSpace(registerMap.SWName))
                {
                    ReportDataWarning("SWName is missing, defaulting to Name");

                    // Name has already been replaced with "Not set" if it was blank, so SWName
                    // never stays blank.
                    registerMap.SWName = registerMap.Name;
                }
                if (string.IsNullOrWhiteSpace(registerMap.UID))
                {
                    ReportDataError("UID is missing");
                }
                if (address < 0 || address > int.MaxValue)
                {
                    ReportDataError($"Address value: {address} is out of range.");
                }
            }

            // Errors are joined with commas, for example "UID is missing, Address value: -4 is out
            // of range."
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

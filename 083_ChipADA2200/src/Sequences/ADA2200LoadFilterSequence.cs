using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;
using System.IO;

namespace Chip.ADA2200.Sequences
{
    /// <summary>
    /// Reads the coefficient file chosen by the filter parameters and writes it into registers 0x11
    /// to 0x27 of the first register map.
    /// </summary>
    [ContextName("LoadFilter")]
    public class ADA2200LoadFilterSequence : DeviceSequenceTransaction
    {
        #region Private Constants

        // Some special non-filter selections
        private const int NoFilterSelected = unchecked(0x7FFFFFFE);
        /// <summary>
        /// Must match the values offered by the chip's filter enumeration.
        /// </summary>
        private const int CustomFilterSelected = unchecked(0x7FFFFFFF);

        // The COEFF registers are 17 to 39 inclusive
        private const ushort CoeffStartAddress = 0x11;
        private const ushort CoeffEndAddress = 0x27;
        /// <summary>
        /// 0x27 - 0x11 + 1 = 23 registers.
        /// </summary>
        private const int ExpectedCoeffCount = 23;

        #endregion

        #region Protected Methods

        /// <summary>
        /// Executes the sequence. Overridden to provide the sequence-specific logic.
        /// All parameters are retrieved from the context chip.
        /// </summary>
        protected override void DoInvoke()
        {
            // Buffer to hold the coefficient data
            byte[] coeffData = new byte[ExpectedCoeffCount];
            // For text files this counts distinct accepted addresses, so a repeated address
            // counts toward 23 only once.
            int acount = 0;
            bool[] seen = new bool[ExpectedCoeffCount];

            // Get the memory map that we'll assign the coefficients to
            IRegisterMap coMap = ((IMemoryMapDevice)Context).MemoryMap.RegisterMaps.First();

            // Check for coefficient file path or if the filter type is a predefined one.
            // First get the selected predef filter option.
            int predefOption = ((IDevice)Context).Parameters.OfType<IDeviceParameter<int>>().First(item => item.UniqueId.EndsWith("PredefinedFilterOption")).Data;

            // For No Filter Selected, nothing to do - just return.
            if (predefOption == NoFilterSelected)
                return;

            string filepath;
            if (predefOption == CustomFilterSelected)
            {
                // Get the filter path for the custom selection
                filepath = ((IDevice)Context).Parameters.OfType<IDeviceParameter<string>>().First(item => item.UniqueId.EndsWith("FilterFilePath")).Data;
            }
            else
            {
                // Build the file path for the predef filter selection
                filepath = Path.Combine(Context.GetPluginDir("ADA2200"), "Filters", "Filter" + predefOption + ".dat");
            }

            // Text lines hold "address value" or "address,value" in decimal. Lines with an address
            // outside 0x11 to 0x27 are skipped without counting.
            if (filepath.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase)
                || filepath.EndsWith(".dat", StringComparison.InvariantCultureIgnoreCase)
                || filepath.EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase))
            {
                using (StreamReader sr = new StreamReader(filepath))
                {
                    while (!sr.EndOfStream)
                    {
                        var sline = sr.ReadLine();
                        // ushort.Parse throws on non-numeric fields. A blank line or a line with
                        // one field makes coeffpair[1] throw.
                        var coeffpair = sline.Split(new[] { ' ', ',' }, 2, StringSplitOptions.RemoveEmptyEntries).Select(str => ushort.Parse(str)).ToArray();

                        // Validate the coefficient address and value
                        if (coeffpair[0] >= CoeffStartAddress && coeffpair[0] <= CoeffEndAddress)
                        {
                            // Values above 255 are truncated to their low byte.
                            coeffData[coeffpair[0] - CoeffStartAddress] = (byte)coeffpair[1];
                            if (!seen[coeffpair[0] - CoeffStartAddress])
                                acount++;
                            seen[coeffpair[0] - CoeffStartAddress] = true;
                        }
                    }
                }
            }
            else if (filepath.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase))
            {
                // Binary
                using (FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                {
                    // Bytes are taken in address order starting at 0x11. A single Read may return
                    // fewer than 23 bytes, and the count check below then rejects the file.
                    acount = fs.Read(coeffData, 0, ExpectedCoeffCount);
                }
            }

            // Check that we read a valid count
            if (acount != ExpectedCoeffCount)
                throw new FileFormatException(new Uri(filepath), "The filter coefficients file did not contain enough coefficients, filter was not loaded!");

            // Fill the registers
            foreach (var reg in coMap.Registers)
            {
                // Only registers in the coefficient range are written. Other registers in the map
                // keep their data.
                if (reg.Address >= CoeffStartAddress && reg.Address <= CoeffEndAddress)
                {
                    reg.Data = (BigInteger)coeffData[reg.Address - CoeffStartAddress];
                }
            }
        }

        #endregion
    }
}

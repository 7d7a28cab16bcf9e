/*
 * Checks the ADA2200 chip's clock-divider selector and the FSO frequency derived from it, and the
 * filter-loading sequence, which fills the coefficient registers from a predefined data file or
 * from a custom text or binary file. Tests set virtual parameters, run ApplySettings or
 * @LoadFilter, and then compare register or parameter values. The custom-file tests create a
 * temporary file and delete it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using Chips.Tests;
using DortaTor.Csa.Validation;
using Xunit;

namespace ChipPlugins.Tests
{
    public class ADA2200Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.ADA2200", "ADA2200");

        [Fact]
        public void ClockDividerReachesItsFieldAndSetsTheFsoFrequency()
        {
            // Code 1 divides by 16: 500 kHz / 8 / 16.
            this.host.Parameter<byte>("virtual-parameter-clkin_div_fixed").Data = 1;
            this.host.Run("ApplySettings");

            // Masking with 7 keeps the low three bits of reg_clk_config, which is where the
            // divider code lands.
            Assert.Equal(new BigInteger(1), this.host.Read("reg_clk_config") & 7);
            Assert.Equal(3906.25M, this.host.Parameter<decimal>("virtual-parameter-fso_freq").Data);

            // The field read from the device sets the selector: code 4 divides by 256.
            this.host.Parameter<byte>("clkin_div").Data = 4;
            // Writing the field directly, with no sequence run, updates both the selector and the
            // derived frequency: 500000 / 8 / 256 = 244.140625 Hz.
            Assert.Equal(4, this.host.Parameter<byte>("virtual-parameter-clkin_div_fixed").Data);
            Assert.Equal(500000M / 8 / 256, this.host.Parameter<decimal>("virtual-parameter-fso_freq").Data);
        }

        [Fact]
        public void LoadFilterPutsTheCoefficientsOfThePredefinedFilterFileInTheirRegisters()
        {
            this.host.Parameter<int>("virtual-parameter-PredefinedFilterOption").Data = 3;

            this.host.Run("@LoadFilter");

            var file = Path.Combine(ChipHost.PluginsFolder, "Chip.ADA2200", "Filters", "Filter3.dat");
            foreach (var line in File.ReadAllLines(file))
            {
                // Each line of the predefined file holds an address and a value separated by one
                // space, and the coefficient register at that address must hold that value.
                var pair = line.Split(' ').Select(int.Parse).ToArray();
                Assert.Equal(new BigInteger(pair[1]), this.host.Register("reg_coeff_" + pair[0]).Data);
            }
        }

        [Fact]
        public void CustomFilterFileWithTooFewCoefficientsIsRefusedAndLoadsNothing()
        {
            var file = Path.GetTempFileName() + ".txt";
            // The file has only two coefficient lines, for addresses 17 and 18.
            File.WriteAllText(file, "17 1\n18 2\n");
            try
            {
                // An option of int.MaxValue, together with the path parameter, points the load at
                // the custom file; the next test uses the same setup.
                this.host.Parameter<int>("virtual-parameter-PredefinedFilterOption").Data = int.MaxValue;
                this.host.Parameter<string>("virtual-parameter-FilterFilePath").Data = file;

                // The load throws and reg_coeff_17 stays zero, so a short file writes no
                // coefficients at all rather than a partial set.
                Assert.ThrowsAny<Exception>(() => this.host.Run("@LoadFilter"));
                Assert.Equal(BigInteger.Zero, this.host.Register("reg_coeff_17").Data);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CustomBinaryFilterFileWithAnUpperCaseExtensionLoads()
        {
            var file = Path.GetTempFileName() + ".BIN";
            // Twenty-three bytes, valued 1 to 23, map in order onto reg_coeff_17 through
            // reg_coeff_39, and the upper-case .BIN extension must still be recognised.
            File.WriteAllBytes(file, Enumerable.Range(1, 23).Select(i => (byte)i).ToArray());
            try
            {
                this.host.Parameter<int>("virtual-parameter-PredefinedFilterOption").Data = int.MaxValue;
                this.host.Parameter<string>("virtual-parameter-FilterFilePath").Data = file;

                this.host.Run("@LoadFilter");

                Assert.Equal(new BigInteger(1), this.host.Register("reg_coeff_17").Data);
                Assert.Equal(new BigInteger(23), this.host.Register("reg_coeff_39").Data);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void FilterOptionOutsideTheListIsRefused()
        {
            // 6 is not among the selector's options, so TrySetData returns false with an error
            // result.
            Assert.False(this.host.Parameter<int>("virtual-parameter-PredefinedFilterOption").TrySetData(6, out ValidationResult result));
            Assert.True(result.IsError);
        }
    }
}

/*
 * Loads the AD9129 through ChipHost and checks the full-scale current in milliamps against its
 * ten-bit code, split over two registers. The tests write the current and read it back, hold the
 * top code at the maximum current, and refuse a current above the range.
 */
using System.Numerics;
using Chips.Tests;
using DortaTor.Csa.Validation;
using Xunit;

namespace ChipPlugins.Tests
{
    public class AD9129Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD9129", "AD9129");

        [Fact]
        public void FullScaleCurrentInMilliampsIsWrittenAsItsTenBitCodeAndReadsBack()
        {
            var current = this.host.Parameter<decimal>("virtual-parameter-FullScaleCurrent");

            // The code 400 is 0x190: its low eight bits, 0x90, go to reg_fsc_lsb and the remaining
            // bits, 0x01, go to reg_fsc_msb.
            current.Data = 19.09M;
            this.host.Run("ApplySettings");

            // (19.09 - 9.4) / 24.21875 * 1000 = 400.1, rounded to 400 (0x190) over the two registers.
            Assert.Equal(new BigInteger(0x90), this.host.Read("reg_fsc_lsb"));
            Assert.Equal(new BigInteger(0x01), this.host.Read("reg_fsc_msb"));

            // 24.21875 * 1.000 + 9.4 = 33.61875, shown to two places.
            this.host.Parameter<BigInteger>("Full_scale_current").Data = 1000;
            Assert.Equal(33.62M, current.Data);
        }

        [Fact]
        public void TheHighestCodeReadsBackAsTheHighestCurrent()
        {
            var current = this.host.Parameter<decimal>("virtual-parameter-FullScaleCurrent");

            // 24.21875 * 1.023 + 9.4 = 34.1758, held at the 34.17 mA maximum.
            this.host.Parameter<BigInteger>("Full_scale_current").Data = 1000;
            // 1000 is set first, so the 34.17 read afterwards comes from the change to 1023 and
            // not from a starting value.
            this.host.Parameter<BigInteger>("Full_scale_current").Data = 1023;
            Assert.Equal(34.17M, current.Data);
        }

        [Fact]
        public void CurrentAboveTheRangeIsRefused()
        {
            var current = this.host.Parameter<decimal>("virtual-parameter-FullScaleCurrent");

            // 35 mA is above the 34.17 mA top of the range, so TrySetData returns false with an
            // error result.
            Assert.False(current.TrySetData(35M, out ValidationResult result));
            Assert.True(result.IsError);
        }
    }
}

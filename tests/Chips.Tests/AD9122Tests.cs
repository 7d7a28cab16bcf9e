/*
 * Checks the AD9122's rates derived from the DAC rate, interpolation, bus width and half-band
 * bypass, the NCO tuning word computed from a frequency shift, and the ten-bit full-scale current
 * code split across registers.
 */
using System.Numerics;
using Xunit;

namespace Chips.Tests
{
    public class AD9122Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD9122", "AD9122");

        [Fact]
        public void DataRateDciAndNcoClockFollowTheDacRateInterpolationBusWidthAndHalfBand()
        {
            this.host.Parameter<decimal>("virtual-parameter-FDac").Data = 1000000000m;
            this.host.Parameter<int>("virtual-parameter-Interp").Data = 4;
            this.host.Parameter<int>("Data_Bus_Width").Data = 1;

            // 1 GHz / 4 gives a 250 MHz data rate; with bus width 1 the DCI and NCO clocks read
            // 500 MHz, and bypassing HB1 halves the NCO clock to 250 MHz.
            Assert.Equal(250000000m, this.host.Parameter<decimal>("virtual-parameter-DataRate").Data);
            Assert.Equal(500000000m, this.host.Parameter<decimal>("virtual-parameter-DCIFreq").Data);
            Assert.Equal(500000000m, this.host.Parameter<decimal>("virtual-parameter-FNco").Data);
            this.host.Parameter<int>("Bypass_HB1").Data = 1;
            Assert.Equal(250000000m, this.host.Parameter<decimal>("virtual-parameter-FNco").Data);
        }

        [Fact]
        public void NcoShiftGivesTheTuningWordAndIsRefusedBeyondHalfTheNcoClock()
        {
            this.host.Parameter<decimal>("virtual-parameter-FDac").Data = 1000000000m;
            this.host.Parameter<int>("virtual-parameter-Interp").Data = 4;
            var shift = this.host.Parameter<decimal>("virtual-parameter-NcoFTW");

            // 125 MHz over a 500 MHz NCO clock is a quarter, 2^32 / 4 = 0x40000000, and its top
            // byte 0x40 lands in FTW_3.
            shift.Data = 125000000m;
            Assert.Equal(new BigInteger(0x40000000), this.host.Parameter<BigInteger>("FTW").Data);
            Assert.Equal(new BigInteger(0x40), this.host.Read("FTW_3"));

            // 300 MHz is more than half of 500 MHz, so the shift is refused and the tuning word
            // keeps its value.
            shift.TrySetData(300000000m, out _);
            Assert.Equal(new BigInteger(0x40000000), this.host.Parameter<BigInteger>("FTW").Data);
        }

        [Fact]
        public void FullScaleCurrentSetsTheTenBitGainCode()
        {
            this.host.Parameter<decimal>("virtual-parameter-IFSCurrent").Data = 20.16m;

            // Code 512 = 0x200 puts 2 in I_DAC_FS_Adj_1, which holds its upper two bits.
            Assert.Equal(new BigInteger(512), this.host.Parameter<BigInteger>("I_DAC_FS_Adj").Data);
            Assert.Equal(new BigInteger(2), this.host.Read("I_DAC_FS_Adj_1"));
        }
    }
}

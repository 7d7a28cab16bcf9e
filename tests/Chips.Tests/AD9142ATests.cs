/*
 * Checks the AD9142A's interpolation mode field and the data and DCI rates derived from it, the
 * DATAPATH_CTRL value set by the modulation selector, the NCO tuning word and its limit, and the
 * register values the @DelayTap sequence writes.
 */
using System.Numerics;
using Xunit;

namespace Chips.Tests
{
    public class AD9142ATests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD9142A", "AD9142A");

        [Fact]
        public void InterpolationReachesItsModeFieldAndSetsTheDataAndDciRates()
        {
            this.host.Parameter<decimal>("virtual-parameter-FDac").Data = 1600000000m;
            this.host.Parameter<int>("virtual-parameter-Interp").Data = 8;
            this.host.Parameter<int>("DATA_BUS_WIDTH").Data = 1;

            // Interpolation 8 is field code 3; 1.6 GHz / 8 gives a 200 MHz data rate and, with bus
            // width 1, a 400 MHz DCI.
            Assert.Equal(new BigInteger(3), this.host.Read("INTERP_MODE"));
            Assert.Equal(200000000m, this.host.Parameter<decimal>("virtual-parameter-DataRate").Data);
            Assert.Equal(400000000m, this.host.Parameter<decimal>("virtual-parameter-DCIFreq").Data);
        }

        [Fact]
        public void CoarseModulationEnablesTheNcoAndTheFs4Modulation()
        {
            // Coarse modulation, selector 2, gives DATAPATH_CTRL a value of 0x50.
            this.host.Parameter<byte>("virtual-parameter-ModulationMode").Data = 2;

            Assert.Equal(new BigInteger(0x50), this.host.Read("DATAPATH_CTRL"));
        }

        [Fact]
        public void NcoShiftGivesTheTuningWordAndIsRefusedBeyondHalfTheDacRate()
        {
            this.host.Parameter<decimal>("virtual-parameter-FDac").Data = 1000000000m;
            var shift = this.host.Parameter<decimal>("virtual-parameter-NcoFTW");

            // 250 MHz over the 1 GHz DAC rate is a quarter, so the word is 2^32 / 4 = 0x40000000.
            shift.Data = 250000000m;
            Assert.Equal(new BigInteger(0x40000000), this.host.Parameter<BigInteger>("NCO_FTW").Data);

            // 600 MHz is above 500 MHz, half the DAC rate, so the word stays unchanged.
            shift.TrySetData(600000000m, out _);
            Assert.Equal(new BigInteger(0x40000000), this.host.Parameter<BigInteger>("NCO_FTW").Data);
        }

        [Fact]
        public void DelayTapWritesTheDllDelayCellsOfItsSetting()
        {
            // Setting 2 makes the sequence write 0xF0 to DLL_CELL_EN and 0x67 to DLL_CTRL0.
            this.host.Parameter<int>("virtual-parameter-DelayTap").Data = 2;

            this.host.Run("@DelayTap");

            Assert.Equal(new BigInteger(0xF0), this.host.Read("DLL_CELL_EN"));
            Assert.Equal(new BigInteger(0x67), this.host.Read("DLL_CTRL0"));
        }
    }
}

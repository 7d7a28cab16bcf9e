/*
 * Loads the AD5767 through ChipHost and checks two things: a DAC input written by ApplySettings
 * comes back through ReadSettings, and the @Clear sequence zeroes the inputs, the virtual DAC
 * values, the dither scale and the monitor multiplexer selection.
 */
using System.Numerics;
using Chips.Tests;
using Xunit;

namespace ChipPlugins.Tests
{
    public class AD5767Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD5767", "AD5767");

        [Fact]
        public void DacInputWrittenThroughTheChipReachesTheDeviceAndReadsBack()
        {
            this.host.Parameter<BigInteger>("DAC_INPUT_5").Data = 0x0ABC;
            this.host.Run("ApplySettings");
            // The parameter is zeroed after the write, so the 0x0ABC seen after ReadSettings must
            // come from the device and not from the value set by hand.
            this.host.Parameter<BigInteger>("DAC_INPUT_5").Data = 0;

            this.host.Run("ReadSettings");

            Assert.Equal(new BigInteger(0x0ABC), this.host.Parameter<BigInteger>("DAC_INPUT_5").Data);
        }

        [Fact]
        public void ClearZeroesTheInputsTheDacValuesTheDitherAndTheMonitorSelection()
        {
            this.host.Parameter<BigInteger>("DAC_INPUT_15").Data = 0x1234;
            this.host.Parameter<int>("virtual-parameter-DAC_15").Data = 0x1234;
            this.host.Parameter<BigInteger>("DITHER_SCALE_DAC8_DAC15").Data = 3;
            this.host.Parameter<BigInteger>("MONITOR_MUX").Data = 7;

            // Every value is set nonzero first, so each zero afterwards is the work of @Clear.
            this.host.Run("@Clear");

            Assert.Equal(BigInteger.Zero, this.host.Parameter<BigInteger>("DAC_INPUT_15").Data);
            Assert.Equal(0, this.host.Parameter<int>("virtual-parameter-DAC_15").Data);
            Assert.Equal(BigInteger.Zero, this.host.Parameter<BigInteger>("DITHER_SCALE_DAC8_DAC15").Data);
            Assert.Equal(BigInteger.Zero, this.host.Parameter<BigInteger>("MONITOR_MUX").Data);
        }
    }
}

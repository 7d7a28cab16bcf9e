/*
 * Loads the AD5663R plugin through ChipHost, sets its parameters, runs ApplySettings or a named
 * sequence, and checks the device register or parameter values that result. The tests cover the
 * DAC input write path and the @InputToDac and @Clear sequences acting on the inputs, the virtual
 * DAC values and the reference bit.
 */
using System.Numerics;
using Chips.Tests;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using Xunit;

namespace ChipPlugins.Tests
{
    public class AD5663RTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets a freshly
        /// loaded chip and no parameter value carries over from another test.
        /// </summary>
        private readonly ChipHost host = ChipHost.Load("Chip.AD5663R", "AD5663R");

        [Fact]
        public void DacInputWrittenThroughTheChipReachesTheDevice()
        {
            this.host.Parameter<BigInteger>("DAC_INPUT_B").Data = 0xBEEF;
            this.host.Run("ApplySettings");

            // A write-only chip is not read back: the device level holds what was written.
            Assert.Equal(new BigInteger(0xBEEF), this.host.Register("reg_dac_input_b").GetData(DeviceDataLevel.Device));
        }

        [Fact]
        public void InputToDacCopiesTheInputsAndClearZeroesThemWithTheReferenceSetup()
        {
            this.host.Parameter<bool>("REF_ON").Data = true;
            this.host.Parameter<BigInteger>("DAC_INPUT_A").Data = 0x1234;
            this.host.Parameter<BigInteger>("DAC_INPUT_B").Data = 0x8001;

            this.host.Run("@InputToDac");
            Assert.Equal(0x1234, this.host.Parameter<int>("virtual-parameter-DAC_A").Data);
            Assert.Equal(0x8001, this.host.Parameter<int>("virtual-parameter-DAC_B").Data);

            // @Clear runs after the copy, so the virtual DAC value it must zero is 0x1234 and not
            // a value that is zero already.
            this.host.Run("@Clear");
            Assert.False(this.host.Parameter<bool>("REF_ON").Data);
            Assert.Equal(BigInteger.Zero, this.host.Parameter<BigInteger>("DAC_INPUT_B").Data);
            Assert.Equal(0, this.host.Parameter<int>("virtual-parameter-DAC_A").Data);
        }
    }
}

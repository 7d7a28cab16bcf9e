/*
 * Checks that the AD5667R's DAC input parameters reach their registers, that @InputToDac copies
 * both inputs into the DAC value parameters, and that @Clear zeroes the reference setup, the
 * inputs and the DAC values.
 */
using System.Numerics;
using Xunit;

namespace Chips.Tests
{
    public class AD5667RTests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD5667R", "AD5667R");

        [Fact]
        public void ChipIsInstalledWithItsMapAndADacInputWrittenThroughItReachesTheDevice()
        {
            this.host.Parameter<BigInteger>("DAC_INPUT_B").Data = 0xBEEF;

            // Setting the parameter is enough on its own: no sequence is run before the register
            // is read.
            Assert.Equal(new BigInteger(0xBEEF), this.host.Read("DAC_INPUT_B_REG"));
        }

        [Fact]
        public void InputToDacCopiesBothInputRegistersToTheDacValues()
        {
            this.host.Parameter<BigInteger>("DAC_INPUT_A").Data = 0x1234;
            this.host.Parameter<BigInteger>("DAC_INPUT_B").Data = 0x8001;

            this.host.Run("@InputToDac");

            Assert.Equal(0x1234, this.host.Parameter<int>("virtual-parameter-DAC_A").Data);
            Assert.Equal(0x8001, this.host.Parameter<int>("virtual-parameter-DAC_B").Data);
        }

        [Fact]
        public void ClearZeroesTheReferenceSetupTheInputsAndTheDacValues()
        {
            // The reference and DAC A are made nonzero first, so the zeros after Clear show that
            // it reset them.
            this.host.Parameter<bool>("REF_ON").Data = true;
            this.host.Parameter<BigInteger>("DAC_INPUT_A").Data = 0x1234;
            this.host.Run("@InputToDac");

            this.host.Run("@Clear");

            Assert.Equal(BigInteger.Zero, this.host.Read("INT_REF_SETUP"));
            Assert.Equal(BigInteger.Zero, this.host.Read("DAC_INPUT_A_REG"));
            Assert.Equal(0, this.host.Parameter<int>("virtual-parameter-DAC_A").Data);
        }
    }
}

/*
 * Checks the ADA8282 gain selectors in both directions: ApplySettings writes a selector's code to
 * its pga_gain field, and a change to that field flows back to the selector.
 */
using Chips.Tests;
using DortaTor.Csa.Validation;
using Xunit;

namespace ChipPlugins.Tests
{
    public class ADA8282Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.ADA8282", "ADA8282");

        [Fact]
        public void GainSelectorWritesItsCodeToThePgaGainFieldAndFollowsIt()
        {
            var gain1 = this.host.Parameter<int>("virtual-parameter-pga-db-gain1");

            // "12" dB is code 3.
            gain1.Data = 3;
            this.host.Run("ApplySettings");
            Assert.Equal(3, this.host.Parameter<byte>("pga_gain1").Data);
            // Gain1's code sits two bits up in the register, so reg_pga_gain reads 3 << 2 = 12.
            Assert.Equal(new System.Numerics.BigInteger(3 << 2), this.host.Read("reg_pga_gain"));

            this.host.Parameter<byte>("pga_gain3").Data = 2;
            // Setting pga_gain3 directly updates its selector without any sequence being run.
            Assert.Equal(2, this.host.Parameter<int>("virtual-parameter-pga-db-gain3").Data);
        }

        [Fact]
        public void GainCodeOutsideTheListIsRefused()
        {
            var gain0 = this.host.Parameter<int>("virtual-parameter-pga-db-gain0");

            // Code 4 is refused with an error result, and gain0 keeps its 0.
            Assert.False(gain0.TrySetData(4, out ValidationResult result));
            Assert.True(result.IsError);
            Assert.Equal(0, gain0.Data);
        }
    }
}

/*
 * Checks the ADMV1013 virtual parameters against the register fields they drive, and the register
 * values the Reset sequence leaves on the device.
 */
using System.Numerics;
using Xunit;

namespace Chips.Tests
{
    public class ADMV1013Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.ADMV1013", "ADMV1013");

        [Fact]
        public void QuadruplerOffPowersTheQuadruplerDownInItsEnableRegister()
        {
            this.host.Parameter<bool>("virtual-parameter-quadrupleron").Data = false;

            // Turning the quadrupler off leaves only bits 11 to 13 set in ENABLE: 7 << 11 =
            // 0x3800.
            Assert.Equal(new BigInteger(7 << 11), this.host.Read("ENABLE"));
            this.host.Parameter<int>("QUAD_PD").Data = 0;
            // The link works both ways: clearing QUAD_PD directly makes the virtual flag read as
            // on.
            Assert.True(this.host.Parameter<bool>("virtual-parameter-quadrupleron").Data);
        }

        [Fact]
        public void CommonModeVoltageSetsTheMixerGateCodeOfItsSegmentAndRefusesMoreThan2V6()
        {
            var voltage = this.host.Parameter<decimal>("virtual-parameter-commonmodevoltage");
            var gate = this.host.Parameter<byte>("MIXER_VGATE");

            voltage.Data = 1.0m;
            Assert.Equal(105, gate.Data);
            voltage.Data = 2.6m;
            Assert.Equal(63, gate.Data);
            // Gate code 63 sits at bit 9 of LO_AMP_I, 63 << 9.
            Assert.Equal(new BigInteger(63 << 9), this.host.Read("LO_AMP_I"));

            // 2.7 is above 2.6, so the set fails with an error result and the gate code stays 63.
            Assert.False(voltage.TrySetData(2.7m, out var result));
            Assert.True(result.IsError);
            Assert.Equal(63, gate.Data);
        }

        [Fact]
        public void ResetWritesTheStartupValuesAndReadsTheMapBack()
        {
            this.host.Run("@Reset");

            Assert.Equal(new BigInteger(0x80A4), this.host.Read("SPI_CONTROL"));
            Assert.Equal(new BigInteger(0x5051), this.host.Read("LO_AMP_I"));
            Assert.Equal(new BigInteger(0xE700), this.host.Read("VVA_TEMP_COMP"));
            Assert.Equal(new BigInteger(0xFFFC), this.host.Read("OFFSET_ADJUST_I"));
            Assert.Equal(new BigInteger(0xFFFC), this.host.Read("OFFSET_ADJUST_Q"));
            // The parameter holds the same value the register read back after the reset.
            Assert.Equal(0xE700, (int)this.host.Parameter<BigInteger>("VVA_TEMPERATURE_COMPENSATION").Data);
        }
    }
}

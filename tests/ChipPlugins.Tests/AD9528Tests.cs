/*
 * Drives the AD9528 chip through a ChipHost and checks three behaviours: a selector parameter
 * mapped onto a register field in both directions, the writes the soft-reset sequence makes to
 * register zero, and the PLL2 VCO frequency derived from the reference clock and dividers. Each
 * test sets parameters, runs a named sequence or reads a register, and compares the outcome
 * against worked values. xUnit builds a new class instance for each test, so every test starts
 * from a freshly loaded chip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Chips.Tests;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;
using Xunit;

namespace ChipPlugins.Tests
{
    public class AD9528Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD9528", "AD9528");

        [Fact]
        public void SysrefSelectionReachesItsBitFieldAndReadsBack()
        {
            var select = this.host.Parameter<int>("virtual-parameter-sysref_select");

            // Internal is the field's 2, External Resampled its 1.
            select.Data = 0;
            this.host.Run("ApplySettings");
            // ApplySettings pushes the selector to the device: selector 0 lands as 2 in
            // reg_sysref_ctrl and selector 2 lands as 1, so the mapping is not the identity.
            Assert.Equal(new BigInteger(2), this.host.Read("reg_sysref_ctrl"));
            select.Data = 2;
            this.host.Run("ApplySettings");
            Assert.Equal(new BigInteger(1), this.host.Read("reg_sysref_ctrl"));

            // The selector is reset to 0 before ReadSettings, so the 2 read back can only come
            // from the device field, which still holds 1 from the second apply.
            select.Data = 0;
            this.host.Run("ReadSettings");
            Assert.Equal(2, select.Data);
        }

        [Fact]
        public void SpiSoftResetWritesTheResetBitsThenRestoresRegisterZero()
        {
            // 0x18 is first written to the device so the test can check that the reset sequence
            // restores it.
            this.host.Parameter<BigInteger>("spi_config_a").Data = 0x18;
            this.host.Write("reg_spi_config_a");
            var register = this.host.Register("reg_spi_config_a");
            var written = new List<BigInteger>();
            // The handler is attached after that first write, so only the reset sequence's writes
            // are recorded, each as the cached value at that moment.
            register.DataChanged += (s, e) => written.Add(register.GetData(DeviceDataLevel.Cache));

            this.host.Run("SpiSoftReset");

            Assert.Contains(new BigInteger(0x81), written);
            // 0x81 must appear somewhere among the recorded writes, and the last write must put
            // back the 0x18 planted above.
            Assert.Equal(new BigInteger(0x18), written.Last());
            Assert.Equal(new BigInteger(0x18), this.host.Read("reg_spi_config_a"));
        }

        [Fact]
        public void Pll2VcoFrequencyFollowsClockDoublerAndDividers()
        {
            var vco = this.host.Parameter<decimal>("virtual-parameter-pll2VcoFreq");
            var clock = this.host.Parameter<decimal>("virtual-parameter-clockFreq");
            clock.Data = 100000000M;
            this.host.Parameter<BigInteger>("outputpll_replica_divider").Data = 3;
            this.host.Parameter<BigInteger>("outputpll_rf_divider").Data = 5;
            this.host.Parameter<BigInteger>("outputpll_r_divider").Data = 4;
            this.host.Parameter<bool>("outputpll_en_ref_freq_doubler").Data = true;

            // The doubler and R divider count only on the doubler path.
            Assert.Equal(2M, this.host.Parameter<decimal>("virtual-parameter-outputpll_ref_doubler").Data);
            // On the default path the doubler and R divider do not count, so 100 MHz × 3 × 5 = 1.5
            // GHz; selecting path 1 brings in ×2 and ÷4, which gives 750 MHz.
            Assert.Equal(1500000000M, vco.Data);
            this.host.Parameter<BigInteger>("outputpll_doubler_rdiv_path").Data = 1;
            Assert.Equal(750000000M, vco.Data);

            // An R divider of 0 divides by 1.
            this.host.Parameter<BigInteger>("outputpll_r_divider").Data = 0;
            // So 100 MHz × 2 ÷ 1 × 3 × 5 = 3 GHz.
            Assert.Equal(3000000000M, vco.Data);

            // A 5 MHz clock is refused with an error result, and the parameter keeps its 100 MHz.
            Assert.False(clock.TrySetData(5000000M, out ValidationResult refused));
            Assert.True(refused.IsError);
            Assert.Equal(100000000M, clock.Data);
        }
    }
}

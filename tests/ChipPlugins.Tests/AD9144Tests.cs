/*
 * Loads the AD9144 from its XML as a standard memory chip and checks its paged DAC registers and
 * two sequences. @CheckAndUpdateNco writes only the page whose tuning word changed and toggles
 * that page's update bit. @DACCalibrate writes the calibration selection and reports a pass or an
 * error from the calibration status.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Chips.Tests;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using Xunit;

namespace ChipPlugins.Tests
{
    public class AD9144Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.AD9144", "AD9144");

        [Fact]
        public void ChipMadeFromItsXmlHasItsDacPagesAndNcoSequences()
        {
            Assert.IsType<StandardMemoryChip>(this.host.Chip);
            // The tuning word register has four pages, chosen through its page group's active
            // index.
            Assert.Equal(4, ((IPagedRegister)this.host.Register("reg_ftw0")).PageGroup.PageCount);
            Assert.True(this.host.Chip.Sequences.IsSupported("@CheckAndUpdateNco"));
            Assert.True(this.host.Chip.Sequences.IsSupported("@DACCalibrate"));
        }

        [Fact]
        public void CheckAndUpdateNcoWritesTheChangedPageThenTogglesItsUpdateBit()
        {
            var ftw0 = (IPagedRegister)this.host.Register("reg_ftw0");
            var update = (IPagedRegister)this.host.Register("reg_nco_ftw_update");
            var group = ftw0.PageGroup;
            // The tuning word is set on page 1 and page 0 is made active again, so the sequence
            // meets a change on page 1 while page 0 is active, and page 0 must still be active
            // when it ends.
            group.ActivePageIndex = 1;
            this.host.Parameter<BigInteger>("ftw0").Data = 0x5A;
            group.ActivePageIndex = 0;
            var updateWrites = new List<BigInteger>();
            // Each change to the update register records page 1's cached value, so the 0 written
            // before the 1 is caught even though only the final 1 remains.
            update.DataChanged += (s, e) => updateWrites.Add(update.GetData(1, DeviceDataLevel.Cache));

            this.host.Run("@CheckAndUpdateNco");

            // DAC1's page: its tuning word, then the update bit 0 and 1; DAC0's page is not written.
            Assert.Equal(new BigInteger(0x5A), ftw0.GetData(1, DeviceDataLevel.Cache));
            Assert.Equal(BigInteger.Zero, ftw0.GetData(0, DeviceDataLevel.Cache));
            Assert.Contains(BigInteger.Zero, updateWrites);
            Assert.Equal(BigInteger.One, update.GetData(1, DeviceDataLevel.Cache) & 1);
            Assert.Equal(0, group.ActivePageIndex);
        }
    
        [Fact]
        public void DACCalibrateOfAllDacsStartsTheCalibrationAndPassesOnTheDoneBit()
        {
            for (int i = 0; i < 4; i++)
            {
                this.host.Parameter<bool>("virtual-parameter-dac_cal_select" + i).Data = true;
            }

            // cal_stat gets its 0x80 bit before the run; the sequence takes it as the done bit and
            // reports a pass.
            this.host.Parameter<BigInteger>("cal_stat").Data = 0x80;

            this.host.Run("@DACCalibrate");

            // There is one select bit per chosen DAC, so all four give 0x0F.
            Assert.Equal(new BigInteger(0x0F), this.host.Read("reg_cal_select"));
            Assert.Equal(new BigInteger(0xA2), this.host.Read("reg_cal_clk"));
            Assert.Equal(new BigInteger(0x03), this.host.Read("reg_cal_init"));
            Assert.Equal(new BigInteger(0x30), this.host.Read("reg_dac_power"));
            Assert.True(this.host.Parameter<bool>("virtual-parameter-cal_pass").Data);
            Assert.False(this.host.Parameter<bool>("virtual-parameter-cal_error").Data);
        }

        [Fact]
        public void DACCalibrateOfOneDacReportsAnErrorWhenItsCalibrationNeverCompletes()
        {
            this.host.Parameter<bool>("virtual-parameter-dac_cal_select2").Data = true;

            this.host.Run("@DACCalibrate");

            // Only DAC 2 is chosen, so only bit 2 is set (0x04). cal_stat is not set in this test,
            // so the sequence finds no done bit and reports an error.
            Assert.Equal(new BigInteger(0x04), this.host.Read("reg_cal_select"));
            Assert.Equal(new BigInteger(0x30), this.host.Read("reg_dac_power"));
            Assert.False(this.host.Parameter<bool>("virtual-parameter-cal_pass").Data);
            Assert.True(this.host.Parameter<bool>("virtual-parameter-cal_error").Data);
        }
    }
}

using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class AD9694Tests
    {
        // The application mode of a channel pair powers its DDCs: both in the two-DDC mode, DDC0 only in the one-DDC
        // mode, neither at full bandwidth, which is what the pair's full-bandwidth flag then says.
        [Fact]
        public void AppModeOfAPairPowersItsDdcs()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9694");
            var chip = ((StandardCaptureChip)host.Chip("Chip.AD9694.AD9694")).OnController();
            ((IBindableChip)chip).Bind(host.Chip("Chip.AD9694.AD9694Fpga_ADS7"));
            var appMode = (IDeviceParameter<int>)chip.Parameters["virtual-parameter-AB-chip_app_mode"];
            bool Down(string ddc) => ((IDeviceParameter<bool>)chip.Parameters[$"virtual-parameter-AB-{ddc}_powerdown"]).Data;

            appMode.Data = 2;
            Assert.False(Down("ddc0"));
            Assert.False(Down("ddc1"));

            appMode.Data = 1;
            Assert.False(Down("ddc0"));
            Assert.True(Down("ddc1"));

            appMode.Data = 0;
            Assert.True(Down("ddc0"));
            Assert.True(Down("ddc1"));
            Assert.True(((IDeviceParameter<bool>)chip.Parameters["virtual-parameter-AB-full-bandwidth"]).Data);
        }

        // With independent AB/CD links ApplySettings writes each link's FPGA clock divider from its own pair: an AB
        // divider of 2 puts 1 (ratio minus one) in link 0's divider.
        [Fact]
        public void ApplySettingsWritesTheAbDividerIntoLinkZero()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9694");
            var chip = ((StandardCaptureChip)host.Chip("Chip.AD9694.AD9694")).OnController();
            var fpga = host.Chip("Chip.AD9694.AD9694Fpga_ADS7");
            ((IBindableChip)chip).Bind(fpga);
            ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-system-setup"]).Data = 3;
            ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-FPGA-AB_ref_clock_div"]).Data = 2;

            Boards.Tests.BoardHost.Run(chip, "@ApplySettings");

            Assert.Equal(1, ((IDeviceParameter<int>)fpga.Parameters["link0_div_ratio"]).Data);
        }
    }
}

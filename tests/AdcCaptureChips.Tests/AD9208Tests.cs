using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class AD9208Tests
    {
        private static void Set<T>(ChipBase chip, string id, T value) => ((IDeviceParameter<T>)chip.Parameters[id]).Data = value;

        /// <summary>
        /// The chip with its ADS7-V2 FPGA chip, bound and named as the board does it; one complex DDC decimating
        /// by 8 behind a two-converter, two-lane link (F 1, N' 8).
        /// </summary>
        private static (StandardCaptureChip Chip, ChipBase Fpga) OneDdcChip()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9208");
            var chip = ((StandardCaptureChip)host.Chip("Chip.AD9208.AD9208")).OnController();
            var fpga = host.Chip("Chip.AD9208.AD9208Fpga");
            ((IBindableChip)chip).Bind(fpga);
            Set(chip, "virtual-parameter-fpgaName", "ADS7-V2");
            Set(chip, "chip_app_mode", 1);
            Set(chip, "chip_dec_ratio", 3);
            Set(chip, "ddc_0_c2r_en", 0);
            Set(chip, "jtx_m_cfg", 1);
            Set(chip, "jtx_l_cfg", 1);
            Set(chip, "jtx_f_cfg", 0);
            Set(chip, "jtx_np_cfg", 7);
            return (chip, fpga);
        }

        // A link that the chip takes but the ADS7-V2 image does not (N' 8) is only warned about: ConfigureChannels
        // enables channel A as the DDC's complex capture, and the lane rate is M x N' x 10/8 x Fout / L, packed
        // by 0.8 in Fs x 4 mode (3 GHz / 8 gives 2 x 8 x 1.25 x 375 MHz / 2 = 3.75 Gbps, 3 Gbps packed).
        [Fact]
        public void ConfigureChannelsTakesTheDdcChannelsAndPacksTheLaneRateInFsX4Mode()
        {
            var (chip, fpga) = OneDdcChip();

            Boards.Tests.BoardHost.Run(chip, "@ConfigureChannels");

            var channel = Assert.Single(chip.ChannelConfiguration.ChannelSequence);
            Assert.Equal(0, channel.ChannelId);
            Assert.True(channel.CaptureSettings.IsComplex);
            var jesd = chip.ChildDevices.OfType<IJesd204BDevice>().Single().JESD204BSettings;
            Assert.Equal(3.75e9m, jesd.LaneLineRate);

            Set(chip, "virtual-parameter-fsx4mode", 0.8m);
            Boards.Tests.BoardHost.Run(chip, "@ConfigureChannels");
            Assert.Equal(3e9m, jesd.LaneLineRate);
        }

        // The lane-rate ceiling follows the carrier each time it changes: back on the ADS7-V2 after an ADS8-V1,
        // 14 Gbps (beyond the ADS7-V2's 12.5 Gbps) is refused again.
        [Fact]
        public void LaneRateLimitFollowsTheCarrierBackToAds7()
        {
            var (chip, _) = OneDdcChip();
            var laneRate = (IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-LaneLineRate"];
            Set(chip, "virtual-parameter-fpgaName", "ADS8-V1");
            Set(chip, "virtual-parameter-fpgaName", "ADS7-V2");
            laneRate.Data = 10e9m;

            laneRate.Data = 14e9m;

            Assert.Equal(10e9m, laneRate.Data);
        }

        // The link status of a chip without a carrier FPGA chip runs and leaves the status flags as they were.
        [Fact]
        public void LinkStatusWithoutCarrierFpgaLeavesTheFlags()
        {
            var (chip, _) = OneDdcChip();

            Boards.Tests.BoardHost.Run(chip, "AD9208ChipJESDLinkStatus");

            Assert.False(((IDeviceParameter<bool>)chip.Parameters["virtual-parameter-jesdClkErr"]).Data);
        }

        // A DDC view of the set-up wizard whose DDC parameters are missing is not built, and is not found by its
        // index afterwards.
        [Fact]
        public void ADdcViewMissingItsParametersIsNotFoundByItsIndex()
        {
            var (chip, _) = OneDdcChip();
            var view = chip.GetType().Assembly.GetType("ADC.Controllers.DdcViewController", true);

            var built = Assert.ThrowsAny<Exception>(() => Activator.CreateInstance(view, 0, new List<WizardStepParameterViewModel>()));
            Assert.IsType<InvalidOperationException>(built.InnerException);

            var found = Assert.ThrowsAny<Exception>(() => view.GetMethod("GetView").Invoke(null, new object[] { 0 }));
            Assert.IsType<InvalidOperationException>(found.InnerException);
        }

        // The sample count is entered as text but must be a power of two up to 2^33: 8192 is taken, 5000 refused.
        [Fact]
        public void SampleCountTakesPowersOfTwoOnly()
        {
            var (chip, _) = OneDdcChip();
            var sampleCount = (IDeviceParameter<BigInteger>)chip.Parameters["virtual-parameter-validatedSampleCount"];

            sampleCount.Data = 8192;
            Assert.Equal(8192, (int)chip.GlobalCaptureSettings.SampleCount);

            sampleCount.Data = 5000;
            Assert.Equal(8192, (int)chip.GlobalCaptureSettings.SampleCount);
        }
    }
}

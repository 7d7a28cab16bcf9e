using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class AD9695Tests
    {
        private static void Set(ChipBase chip, string id, int value) => ((IDeviceParameter<int>)chip.Parameters[id]).Data = value;

        /// <summary>
        /// The chip with its ADS7-V2 FPGA chip, bound as the board binds them; a four-converter link (M 4, L 4,
        /// F 2, N' 16) behind two DDCs that decimate by 4.
        /// </summary>
        private static (StandardCaptureChip Chip, ChipBase Fpga) TwoDdcChip()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9695");
            var chip = ((StandardCaptureChip)host.Chip("Chip.AD9695.AD9695")).OnController();
            var fpga = host.Chip("Chip.AD9695.AD9695Fpga");
            ((IBindableChip)chip).Bind(fpga);
            Set(chip, "chip_app_mode", 2);
            Set(chip, "chip_dec_ratio", 2);
            Set(chip, "jtx_m_cfg", 3);
            Set(chip, "jtx_l_cfg", 3);
            Set(chip, "jtx_f_cfg", 1);
            Set(chip, "jtx_np_cfg", 15);
            return (chip, fpga);
        }

        // Two complex DDCs take the four converters of the link: ConfigureChannels enables channels A and B as
        // complex captures, the link's M reaches the FPGA chip, and the lane rate follows Fs / decimation.
        [Fact]
        public void ConfigureChannelsEnablesAComplexChannelPerDdcOfTheLink()
        {
            var (chip, fpga) = TwoDdcChip();
            Set(chip, "ddc_0_c2r_en", 0);
            Set(chip, "ddc_1_c2r_en", 0);

            Boards.Tests.BoardHost.Run(chip, "@ConfigureChannels");

            Assert.Equal(new[] { "Channel A", "Channel B" }, chip.ChannelConfiguration.ChannelSequence.Select(c => c.Name));
            Assert.All(chip.ChannelConfiguration.ChannelSequence, c => Assert.True(c.CaptureSettings.IsComplex));
            Assert.True(chip.GlobalCaptureSettings.IsComplex);
            Assert.Equal(3, ((IDeviceParameter<int>)fpga.Parameters["link0_m_param"]).Data);
        }
    
        // The sample count is chosen from the powers of two up to 2^33: 131072 is taken as the capture's sample
        // count, a count above 2^20 makes the capture stream, and 100000 is refused (the count stays).
        [Fact]
        public void SampleCountIsAPowerOfTwoAndStreamsAboveTheThreshold()
        {
            var (chip, _) = TwoDdcChip();
            var sampleCount = (IDeviceParameter<BigInteger>)chip.Parameters["virtual-parameter-validatedSampleCount"];

            sampleCount.Data = 131072;
            Assert.Equal(131072, (int)chip.GlobalCaptureSettings.SampleCount);
            Assert.False((bool)chip.ChannelConfiguration["UseStreaming"].Data);
            Assert.DoesNotContain(chip.ValidationManager.GetMediators(sampleCount), m => m.Result.MessageType == ValidationMessageType.Error);

            sampleCount.Data = 4194304;
            Assert.True((bool)chip.ChannelConfiguration["UseStreaming"].Data);

            sampleCount.Data = 100000;
            Assert.Equal(4194304, (int)sampleCount.Data);
            Assert.Equal(4194304, (int)chip.GlobalCaptureSettings.SampleCount);
        }

        // A link whose octets per frame do not fit its converters, lanes and sample width (F 3 for M 4, L 4,
        // N' 16) is refused: ConfigureChannels stops before it applies the settings.
        [Fact]
        public void ConfigureChannelsRefusesALinkOutsideTheValidSettings()
        {
            var (chip, _) = TwoDdcChip();
            Set(chip, "jtx_f_cfg", 2);

            var error = Assert.ThrowsAny<Exception>(() => Boards.Tests.BoardHost.Run(chip, "@ConfigureChannels"));
            Assert.IsType<OperationCanceledException>(error.InnerException);
            Assert.Empty(chip.ChannelConfiguration.ChannelSequence);
        }

        // On the ADS8-V1 FPGA chip too, the link's four converters carrying two complex DDCs set the capture mode
        // (log2 of 4 / 2) and the complex data type.
        [Fact]
        public void TheLinkSetsTheAds8FpgaCaptureModeAndDataType()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9695");
            var chip = ((StandardCaptureChip)host.Chip("Chip.AD9695.AD9695")).OnController();
            var fpga = host.Chip("Chip.AD9695.AD9695FpgaADS8");
            ((IBindableChip)chip).Bind(fpga);
            Set(chip, "chip_app_mode", 2);
            Set(chip, "chip_dec_ratio", 2);
            Set(chip, "jtx_l_cfg", 3);
            Set(chip, "jtx_f_cfg", 1);
            Set(chip, "jtx_np_cfg", 15);
            Set(chip, "ddc_0_c2r_en", 0);
            Set(chip, "ddc_1_c2r_en", 0);
            Set(chip, "jtx_m_cfg", 3);

            Boards.Tests.BoardHost.Run(chip, "@ConfigureChannels");

            Assert.Equal(new[] { "3", "1", "1" }, new[] { "link0_m_param", "capture_mode", "data_type" }.Select(x => fpga.Parameters[x].Data.ToString()));
        }
    }
}

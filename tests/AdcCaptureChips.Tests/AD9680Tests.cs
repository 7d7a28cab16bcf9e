using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class AD9680Tests
    {
        private static void Set<T>(ChipBase chip, string id, T value) => ((IDeviceParameter<T>)chip.Parameters[id]).Data = value;

        /// <summary>
        /// The AD9680 on its board with the carrier's FPGA chip, bound to it; 1 GHz clock, two DDCs decimating by
        /// 4 behind a four-converter, four-lane link (F 2, N' 16) at 5 Gbps.
        /// </summary>
        private static (StandardCaptureChip Chip, ChipBase Fpga) TwoDdcChip()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9680", "Board.AD9680");
            var (board, carrier) = host.BoardOnCarrier("AD9680-1000", "ADS7-V2", "Chip.AD9680.AD9680FpgaChip");
            var chip = (StandardCaptureChip)board.Children.OfType<ChipBase>().Single();
            Set(chip, "chip_app_mode", 2);
            Set(chip, "chip_dec_ratio", 2);
            Set(chip, "jtx_m_cfg", 3);
            Set(chip, "jtx_l_cfg", 3);
            Set(chip, "jtx_f_cfg", 1);
            Set(chip, "jtx_np_cfg", 15);
            // The lane rate that the board's set-up wizard works out: 4 x 16 x 10/8 x 250 MHz / 4 lanes.
            Set(chip, "virtual-parameter-LaneLineRate", 5e9m);
            return (chip, carrier.Children.OfType<ChipBase>().Single());
        }

        // Two complex DDCs take the four converters of the link: ConfigureChannels enables channels A and B as
        // complex captures and hands the link (M, L, F) and the memory chosen for the capture to the FPGA chip.
        [Fact]
        public void ConfigureChannelsEnablesAComplexChannelPerDdcAndSetsUpTheFpga()
        {
            var (chip, fpga) = TwoDdcChip();
            Set(chip, "ddc_0_c2r_en", 0);
            Set(chip, "ddc_1_c2r_en", 0);
            Set(chip, "virtual-parameter-MemorySelect", 0);

            Boards.Tests.BoardHost.Run(chip, "@ConfigureChannels");

            Assert.Equal(new[] { 0, 1 }, chip.ChannelConfiguration.ChannelSequence.Select(c => c.ChannelId));
            Assert.All(chip.ChannelConfiguration.ChannelSequence, c => Assert.True(c.CaptureSettings.IsComplex));
            Assert.Equal(new byte[] { 3, 3, 1 }, new[] { "m", "l", "f" }.Select(x => ((IDeviceParameter<byte>)fpga.Parameters["jesd204_" + x + "_param"]).Data));
            Assert.Equal(0, ((IDeviceParameter<int>)fpga.Parameters["memory_sel"]).Data);
        }

        // The link's four converters carrying two complex DDCs set the FPGA's capture mode (log2 of 4 / 2), its complex
        // data type and its SDRAM capture size: 4 x 65536 samples x 2 bytes in 64 KB blocks, doubled for complex data.
        [Fact]
        public void TheLinkSetsTheFpgaCaptureModeDataTypeAndSdramSize()
        {
            var (chip, fpga) = TwoDdcChip();
            Set(chip, "ddc_0_c2r_en", 0);
            Set(chip, "ddc_1_c2r_en", 0);

            Boards.Tests.BoardHost.Run(chip, "@ConfigureChannels");

            Assert.Equal(new[] { "1", "1", "16" }, new[] { "capture_mode", "data_type", "capture_size_sdram" }.Select(x => fpga.Parameters[x].Data.ToString()));
        }
    }
}

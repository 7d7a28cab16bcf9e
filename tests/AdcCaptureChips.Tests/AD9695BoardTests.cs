using System;
using System.Linq;
using Boards.Tests;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Hardware.Protocol;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class AD9695BoardTests
    {
        private static (BoardBase Board, FpgaControllerBoard Carrier) Board(string componentId, string carrier, string fpga) =>
            AdcHost.Load("Chip.GenericFpga", "Chip.AD9695", "Board.AD9695").BoardOnCarrier(componentId, carrier, fpga);

        // The FPGA chip that the carrier loads is bound to the board's AD9695 and named after the carrier; the
        // 625 MSPS board sets the chip's speed grade and clock and writes the 625 MSPS input buffer settings on
        // both channel pages (channel A's page is left selected).
        [Fact]
        public void BoardBindsItsChipToTheCarrierFpgaAndSetsItsSpeedGrade()
        {
            var (board, _) = Board("AD9695-625", "ADS7-V2", "Chip.AD9695.AD9695Fpga");
            var chip = (StandardMemoryChip)board.Children.OfType<ChipBase>().Single();

            Assert.Equal("ADS7-V2", ((IDeviceParameter<string>)chip.Parameters["virtual-parameter-fpgaName"]).Data);
            Assert.Equal(625, ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-speedGrade"]).Data);
            Assert.Equal(625e6m, ((IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-ClockInput"]).Data);
            var registers = chip.MemoryMap.RegisterMaps.SelectMany(m => m.Registers).ToList();
            Assert.Equal(1, (int)registers.Single(r => r.UniqueId == "CHANNEL_INDEX").Data);
            Assert.Equal(new[] { 0x8, 0x8, 0x0, 0x01 }, new[] { 1, 2, 3, 4 }.Select(i => (int)registers.Single(r => r.UniqueId == "BUFFER_CONTROL_" + i).Data));
        }

        // CheckState programs the FPGA on its first run only (FpgaProgrammer shows the WPF wait cursor, which Mono
        // cannot load); each run then asks the carrier whether its FPGA is configured and runs the image check, and
        // a carrier without a configured FPGA is reported as hardware in an unknown state.
        [Fact]
        public void CheckStateAsksTheCarrierForItsFpgaAndImage()
        {
            var (board, carrier) = Board("AD9695-1300", "ADS7-V2", "Chip.AD9695.AD9695Fpga");
            var programming = Assert.ThrowsAny<Exception>(() => BoardHost.Run(board, "@CheckState"));
            Assert.Contains("PresentationCore", programming.InnerException.Message);

            BoardHost.Run(board, "@CheckState");
            Assert.Equal(new[] { "FpgaCheck", "FpgaImageCheck" }, carrier.FpgaController.Calls.Select(c => c.Id));

            carrier.FpgaController.Answer["FpgaCheck"] = false;
            Assert.ThrowsAny<Exception>(() => BoardHost.Run(board, "@CheckState"));
        }
    }
}

using System.Linq;
using Boards.Tests;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class AD9680BoardTests
    {
        private static (BoardBase Board, FpgaControllerBoard Carrier) Board(string componentId) =>
            AdcHost.Load("Chip.GenericFpga", "Chip.AD9680", "Board.AD9680").BoardOnCarrier(componentId, "ADS7-V2", "Chip.AD9680.AD9680FpgaChip");

        // The 500 MSPS board sets the chip's speed grade, clock and sample rate, and writes that grade's input
        // termination, buffer and full-scale settings (on both channel pages) and its JESD204B quick configuration.
        [Fact]
        public void SpeedGradeOfTheBoardSetsClockAndInputSettings()
        {
            var chip = (StandardMemoryChip)Board("AD9680-500").Board.Children.OfType<ChipBase>().Single();

            Assert.Equal(500, ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-speedGrade"]).Data);
            Assert.Equal(500e6m, ((IDeviceParameter<decimal>)chip.Parameters["virtual-parameter-Fs"]).Data);
            var registers = chip.MemoryMap.RegisterMaps.SelectMany(m => m.Registers).ToDictionary(r => r.UniqueId, r => (int)r.Data);
            Assert.Equal(new[] { 0xC, 0x20, 0x60, 0x0A, 0x0C, 0x04, 0x49 },
                new[] { "INPUT_TERMINATION", "INPUT_BUFFER_1", "INPUT_BUFFER_2", "INPUT_BUFFER_3", "INPUT_FULL_SCALE_RANGE", "INPUT_FULL_SCALE_CONTROL", "JESD_QUICK_CONFIG" }.Select(r => registers[r]));
        }

        // Reset resets the carrier's FPGA without forcing a reload and loads its image again before it resets the chip.
        [Fact]
        public void ResetReloadsTheCarrierFpgaBeforeTheChip()
        {
            var (board, carrier) = Board("AD9680-1000");
            Assert.True(board.Sequences.TryGetSequence("@Reset", out var reset));

            TransactionManager.ExecuteTransaction(reset);

            Assert.Equal(new[] { "FpgaReset", "FpgaImageLoad" }, carrier.FpgaController.Calls.Select(c => c.Id));
            Assert.False(carrier.FpgaController.Calls[0].ForceReload);
        }
    
        // The AD6674 board carries its chip variant (with its noise shaping and variable dynamic range settings) and
        // sets its speed grade.
        [Fact]
        public void VariantBoardCarriesItsChipAtItsSpeedGrade()
        {
            var chip = Board("AD6674-750").Board.Children.OfType<ChipBase>().Single();

            Assert.Equal("AD6674", chip.Name);
            Assert.Equal(750, ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-speedGrade"]).Data);
        }
    }
}

using System.Linq;
using Boards.Tests;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class AD9694BoardTests
    {
        // The AD9094 board makes the chip an AD9094 at 1000 MSPS and binds it to the carrier's FPGA chip, named
        // after the carrier.
        [Fact]
        public void BoardSetsTheChipVariantAndBindsItToTheCarrierFpga()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9694", "Board.AD9694");
            var (board, _) = host.BoardOnCarrier("AD9094-1000", "ADS8-V1", "Chip.AD9694.AD9694Fpga_ADS8");
            var chip = board.Children.OfType<ChipBase>().Single();

            Assert.Equal(9094, ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-chip-id"]).Data);
            Assert.Equal(1000, ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-speedGrade"]).Data);
            Assert.Equal("ADS8-V1", ((IDeviceParameter<string>)chip.Parameters["virtual-parameter-fpgaName"]).Data);
        }

        // Reset reloads the carrier's FPGA memory map (without forcing it) and its image before it resets the chip.
        [Fact]
        public void ResetReloadsTheCarrierFpgaBeforeTheChip()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9694", "Board.AD9694");
            var (board, carrier) = host.BoardOnCarrier("AD9694-500", "ADS7-V2", "Chip.AD9694.AD9694Fpga_ADS7");

            Assert.True(board.Sequences.TryGetSequence("@Reset", out var reset));

            TransactionManager.ExecuteTransaction(reset);

            Assert.Equal(new[] { "FpgaMemoryMapReload", "FpgaImageLoad" }, carrier.FpgaController.Calls.Select(c => c.Id));
            Assert.False(carrier.FpgaController.Calls[0].ForceReload);
        }
    
        // At full bandwidth ConfigureChannels takes the four converters as real captures, and hands the carrier's
        // FPGA the reference clock source chosen on the chip (the board's J201 here).
        [Fact]
        public void ConfigureChannelsTakesTheFourConvertersAndTheReferenceClockSource()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9694", "Board.AD9694");
            var (board, carrier) = host.BoardOnCarrier("AD9694-500", "ADS7-V2", "Chip.AD9694.AD9694Fpga_ADS7");
            var chip = (StandardCaptureChip)board.Children.OfType<ChipBase>().Single();
            var fpga = carrier.Children.OfType<ChipBase>().Single();
            ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-REFCLKSource"]).Data = 0;
            ((IDeviceParameter<int>)fpga.Parameters["mgt_refclk_sel"]).Data = 1;

            BoardHost.Run(chip, "@ConfigureChannels");

            Assert.Equal(new[] { "Channel A", "Channel B", "Channel C", "Channel D" }, chip.ChannelConfiguration.ChannelSequence.Select(c => c.Name));
            Assert.All(chip.ChannelConfiguration.ChannelSequence, c => Assert.False(c.CaptureSettings.IsComplex));
            Assert.Equal(0, ((IDeviceParameter<int>)fpga.Parameters["mgt_refclk_sel"]).Data);
        }
    }
}

using System.Linq;
using Boards.Tests;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Transactions;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class AD9694BoardTests
    {
        // The AD9094 board makes the chip an AD9094 at 1000 MSPS and binds it to the carrier's FPGA chip, named
        // after the carrier (an ADS7-V2, whose FPGA registers go over the SPI bus that the recording controller has).
        [Fact]
        public void BoardSetsTheChipVariantAndBindsItToTheCarrierFpga()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9694", "Board.AD9694");
            var (board, _) = host.BoardOnCarrier("AD9094-1000", "ADS7-V2", "Chip.AD9694.AD9694Fpga_ADS7");
            var chip = board.Children.OfType<ChipBase>().Single();

            Assert.Equal(9094, ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-chip-id"]).Data);
            Assert.Equal(1000, ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-speedGrade"]).Data);
            Assert.Equal("ADS7-V2", ((IDeviceParameter<string>)chip.Parameters["virtual-parameter-fpgaName"]).Data);
        }

        // The AD6684-500's virtual subsystem (ADS8-V1, then the board), added as the attached-hardware view adds it: the
        // board holds the chip's AD6684 extension, which makes the noise-shaping parameters that the chip id 6684, set by
        // the board, takes into the analysis parameters (under the AD9694 name the board never initialized).
        [Fact]
        public void AD6684BoardIsBuiltOnItsVirtualSubsystemWithItsNsrParameters()
        {
            var host = AdcHost.Load("Board.CsaControllers", "Chip.GenericFpga", "Chip.AD9694", "Board.AD9694");
            SessionHost.RegisterVirtualFinder(host.Container);
            SessionHost.OpenNewSession(host.Container);
            var manager = host.Container.Resolve<ControllerManager>();
            manager.RefreshControllerList();
            var add = TransactionManager.TransactionBroker.Create<AddAttachedHardwareTransaction>();
            add.Controller = manager.ControllerList.Single(c => ((IEvalSystemInfoProvider)c).SystemInfo.Components.Any(b => b.Info.ComponentId == "AD6684-500"));
            TransactionManager.ExecuteTransaction(add);
            add.TryThrow();
            var subsystem = add.Result;

            var board = subsystem.Components.OfType<BoardBase>().Single(b => b.Info.ComponentId == "AD6684-500");
            var chip = board.Children.OfType<ChipBase>().Single();
            Assert.Equal(6684, ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-chip-id"]).Data);
            Assert.True(((IDeviceParameter<bool>)chip.Parameters["virtual-parameter-ad6684-enable"]).Data);
            Assert.Contains(chip.Parameters, p => p.UniqueId.Contains("nsr_bw_mode"));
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

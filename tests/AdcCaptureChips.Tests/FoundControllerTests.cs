using System;
using System.IO;
using System.Linq;
using System.Numerics;
using Boards.Tests;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Transactions;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class FoundControllerTests
    {
        // The main program's path from a found controller: 161's finder reports the ADS8-V1 of the SDP API stand-in,
        // whose EEPROM names the AD9694 board on FMC1; AddAttachedHardware makes the subsystem of its system info, which
        // holds the carrier, acquired by the controller, and the board's own class with its chip, joined on FMC-P1.
        [Fact]
        public void FoundControllerBecomesASubsystemOfItsLoadedBoards()
        {
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "ADS8V1");
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_DAUGHTER", "AD9694-500EBZ FMC1");
            var host = AdcHost.Load("Board.CsaControllers", "Chip.GenericFpga", "Chip.AD9694", "Board.AD9694");
            host.Container.Install(new SdpHardwareInstaller());
            AddFound(host, (manager, subsystem, carrier, board) =>
            {
                Assert.Equal("Board.AD9694.AD9694Board", board.GetType().FullName);
                var controller = manager.ControllerList.Single();
                Assert.True(manager.IsControllerAcquired(controller));
                Assert.Equal(controller.HardwareId, carrier.Controller.HardwareId);
                var connection = subsystem.Connections.Single();
                Assert.Equal(new object[] { carrier, "FMC-P1", board }, new object[] { connection.Source.ParentComponent, connection.Source.InstanceName, connection.Target.ParentComponent });

                BoardHost.Run(board, "@CheckPll");
                Assert.True(board.Children.OfType<ChipBase>().Single().Parameters.FindParameter<bool>("check-status").Data);
            });
        }

        // The AD9694 boards found on the ADS8-V1 (the AD6684-500 too, which 092's plug-in, installed first, also holds):
        // the board's image load puts the FPGA chip, with the image that 084 ships, on the carrier, and the board binds
        // its chip to it as it joins the carrier, naming it after the carrier. A capture, whose FPGA registers go over the
        // carrier's IFpga control port, stores the four channels in the chip's analysis node.
        [Theory]
        [InlineData("AD9694-500EBZ", "ADS8V1 0.0.0.2")]
        [InlineData("AD6684-500EBZ", "ADS8V1 0.0.0.3")]
        public void FoundAD9694BoardBindsItsChipToTheLoadedFpgaChip(string daughter, string unit)
        {
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", unit);
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_DAUGHTER", daughter + " FMC1");
            var host = AdcHost.Load("Board.CsaControllers", "Chip.GenericFpga", "Chip.AD6684", "Board.AD6684", "Chip.AD9694", "Board.AD9694");
            host.Container.Install(new SdpHardwareInstaller());
            AddFound(host, (manager, subsystem, carrier, board) =>
            {
                Assert.Equal("Board.AD9694.AD9694Board", board.GetType().FullName);
                Assert.True(board.TryLookupHandler(StandardHandlerId.FpgaImageLoad, out var load));
                load.TryConfigure<IFpgaImageLoadHandler>(h => h.ChipComponentId = "Chip.AD9694.AD9694Fpga_ADS8");
                TransactionManager.ExecuteTransaction(load);
                load.TryThrow();
                Assert.True(load.TryGetResult(out bool loaded) && loaded);

                Assert.Equal("AD9694Fpga_ADS8", carrier.Children.OfType<ChipBase>().Single().Info.ComponentId);
                var chip = board.Children.OfType<ChipBase>().Single();
                Assert.Equal("ADS8-V1", ((IDeviceParameter<string>)chip.Parameters["virtual-parameter-fpgaName"]).Data);

                var capture = TransactionManager.TransactionBroker.Create<DataCaptureToStoreTransaction>();
                capture.Context = chip;
                TransactionManager.ExecuteTransaction(capture);
                capture.TryThrow();
                var dataSet = chip.Children.OfType<DataAnalysisNode>().Single().History.Single();
                Assert.Equal(4, dataSet.SeriesSources.Count());
            });
        }

        // A session saved with the found ADS8-V1 and its AD9208 board, then opened from its file: the session manager runs
        // the required actions that SessionInstaller registers, whose controller restore facilitator acquires the
        // controller again by the hardware id that the session saved for the carrier. The register written before
        // saving keeps its value in the rebuilt chip, which reaches the device through that controller again (the SDP
        // stand-in's SPI bus holds no device: each word clocked in reads 0). The FPGA chip that the board's image load
        // added to the carrier stands on the reopened carrier: the session saves it by its own id, which the chip
        // extension point takes as the last part of the chip's extension id.
        [Fact]
        public void ReopenedSessionAttachesItsFoundCarrierAgain()
        {
            // A unit of its own (the stand-in keeps a unit while the setting stays the same).
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "ADS8V1 0.0.0.1");
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_DAUGHTER", "AD9208-3000EBZ FMC1");
            var host = AdcHost.Load("Board.CsaControllers", "Chip.GenericFpga", "Chip.AD9208", "Board.AD9208");
            host.Container.Install(new SdpHardwareInstaller());
            AddFound(host, (manager, subsystem, carrier, board) =>
            {
                ((IDeviceParameter<int>)board.Children.OfType<ChipBase>().Single().Parameters["jtx_np_cfg"]).Data = 15;
                Assert.True(board.TryLookupHandler(StandardHandlerId.FpgaImageLoad, out var load));
                load.TryConfigure<IFpgaImageLoadHandler>(h => h.ChipComponentId = "Chip.AD9208.AD9208FpgaADS8");
                TransactionManager.ExecuteTransaction(load);
                load.TryThrow();
                var sessions = host.Container.Resolve<ISessionManager>();
                var file = Path.GetTempFileName();
                sessions.SaveActiveSessionAs(file);
                sessions.OpenSession(file);
                File.Delete(file);

                var reopened = Assert.Single(host.Container.Resolve<IEvalSystemManager>().System.Children);
                var controller = reopened.Components.OfType<ControllerBoardBase>().Single();
                Assert.NotSame(carrier, controller);
                Assert.Equal(ControllerAttachmentState.Attached, controller.Controller.AttachmentState);
                Assert.Equal(carrier.Controller.HardwareId, controller.Controller.HardwareId);
                Assert.Equal("AD9208FpgaADS8", controller.Children.OfType<ChipBase>().Single().Info.ComponentId);
                var chip = (RegisterChipBase)reopened.Components.OfType<BoardBase>().Single(b => b != controller).Children.OfType<ChipBase>().Single();
                Assert.Equal(15, ((IDeviceParameter<int>)chip.Parameters["jtx_np_cfg"]).Data);
                var map = chip.MemoryMap.RegisterMaps.Single(m => m.Registers.Any(r => r.UniqueId == "JTX_NP_CFG"));
                Assert.Equal(BigInteger.Zero, map.MapController.ReadRegister(map.Registers.Single(r => r.UniqueId == "JTX_NP_CFG").Address, true));
            });
        }

        /// <summary>
        /// Adds the one controller that 161's finder (registered by the SDP installer, which the caller installs) reports
        /// on the SDP API stand-in through AddAttachedHardware, in a new session of the program's sessions, and runs the
        /// test on the subsystem's carrier and board while the controller manager holds them.
        /// </summary>
        internal static void AddFound(BoardHost host, Action<ControllerManager, EvalSubsystem, ControllerBoardBase, BoardBase> test)
        {
            using (host.Container)
            {
                var subsystem = SessionHost.AddFoundController(host.Container);
                var carrier = subsystem.Components.OfType<ControllerBoardBase>().Single();
                test(host.Container.Resolve<ControllerManager>(), subsystem, carrier, subsystem.Components.OfType<BoardBase>().Single(b => b != carrier));
            }
        }
    }
}

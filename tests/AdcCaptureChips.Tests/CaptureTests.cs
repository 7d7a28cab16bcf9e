using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class CaptureTests
    {
        // A capture through the program's path: 161's finder reports the ADS8-V1 of the SDP API stand-in with the
        // AD9208 board on FMC1, AddAttachedHardware makes their subsystem, and the SDP installer's handlers and the
        // evaluation installer's capture services serve it. The board's FPGA image load, configured as FpgaProgrammer
        // does it (whose WPF wait cursor Mono cannot load), follows the controller recycle, which asks for the image as
        // the stand-in's FPGA holds none: it loads the ADS8-V1 FPGA chip onto the carrier, to which the board binds its
        // converter, and programs the chip's image. DataCaptureToStore then reads the FPGA FIFO (the stand-in's
        // counting words) into a data set of the chip's analysis node, and the analyzers of the chip's XML run on it.
        [Fact]
        public void CaptureFromAFoundCarrierReachesTheAnalysisNode()
        {
            // A unit of its own (the stand-in keeps a unit, and the daughter board read when it was made, while the
            // setting stays the same).
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "ADS8V1 0.0.0.0");
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_DAUGHTER", "AD9208-3000EBZ FMC1");
            var host = AdcHost.Load("Board.CsaControllers", "Chip.GenericFpga", "Chip.AD9208", "Board.AD9208");
            host.Container.Install(new SdpHardwareInstaller());
            FoundControllerTests.AddFound(host, (manager, subsystem, carrier, board) =>
            {
                Assert.True(board.TryLookupHandler(StandardHandlerId.FpgaImageLoad, out var load));
                load.TryConfigure<IFpgaImageLoadHandler>(h => h.ChipComponentId = "Chip.AD9208.AD9208FpgaADS8");
                Assert.True(board.TryExecuteHandler(StandardHandlerId.ControllerRecycle, "ForceReload=False", null, out bool reload));
                Assert.True(reload);
                ((IFpgaImageLoadHandler)load).ForceReload = reload;
                TransactionManager.ExecuteTransaction(load);
                load.TryThrow();
                Assert.True(load.TryGetResult(out bool loaded) && loaded);

                // Configured now, the FPGA is loaded again only when asked; the image check finds the carrier's chip.
                Assert.True(board.TryExecuteHandler(StandardHandlerId.ControllerRecycle, "ForceReload=False", null, out reload) && !reload);
                Assert.True(board.TryExecuteHandler(StandardHandlerId.ControllerRecycle, "ForceReload=True", null, out reload) && reload);
                Assert.True(board.TryLookupHandler(StandardHandlerId.FpgaImageCheck, out var check));
                check.TryConfigure<IFpgaImageCheckHandler>(h => h.ChipComponentId = "Chip.AD9208.AD9208FpgaADS8");
                TransactionManager.ExecuteTransaction(check);
                Assert.True(check.TryGetResult(out bool holdsChip) && holdsChip);

                var chip = (StandardCaptureChip)board.Children.OfType<ChipBase>().Single();
                Assert.Equal("ADS8-V1", ((IDeviceParameter<string>)chip.Parameters["virtual-parameter-fpgaName"]).Data);

                // One converter on eight lanes, N' 16 (L 8, M 1, F 1).
                ((IDeviceParameter<int>)chip.Parameters["jtx_np_cfg"]).Data = 15;
                ((IDeviceParameter<BigInteger>)chip.Parameters["virtual-parameter-validatedSampleCount"]).Data = 8192;
                var capture = TransactionManager.TransactionBroker.Create<DataCaptureToStoreTransaction>();
                capture.Context = chip;
                TransactionManager.ExecuteTransaction(capture);
                capture.TryThrow();

                var analysis = chip.Children.OfType<DataAnalysisNode>().Single();
                var dataSet = analysis.History.Single();
                var source = dataSet.SeriesSources.Single();
                Assert.EndsWith(".Channel A", source);
                var samples = dataSet.GetSeries<ISampleData>(source, "RawSamples");
                Assert.Equal(8192, samples.SampleCount);
                Assert.Equal(new[] { 0.0, 1, 8191 }, new[] { samples[0], samples[1], samples[8191] });

                analysis.Runner.StartAnalysis(analysis, dataSet.Name, "All", false);
                Assert.True(analysis.Runner.WaitOnAnalysis(analysis, dataSet.Name, "All", 30000));
                Assert.All(analysis.AnalyzerIds, id => Assert.NotEmpty(dataSet.GetResults(source, id)));
            });
        }

        // The same board found on the stand-in's ADS7-V2: the FPGA chip that the image load puts on the carrier reaches
        // its registers through the carrier's SPI handler (161), whose words the stand-in's SPI port takes as FPGA
        // register commands; the capture's start and done status go the same way.
        [Fact]
        public void CaptureFromAFoundAds7V2GoesThroughItsSpiPort()
        {
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "ADS7V2");
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_DAUGHTER", "AD9208-3000EBZ FMC1");
            var host = AdcHost.Load("Board.CsaControllers", "Chip.GenericFpga", "Chip.AD9208", "Board.AD9208");
            host.Container.Install(new SdpHardwareInstaller());
            FoundControllerTests.AddFound(host, (manager, subsystem, carrier, board) =>
            {
                Assert.True(board.TryLookupHandler(StandardHandlerId.FpgaImageLoad, out var load));
                load.TryConfigure<IFpgaImageLoadHandler>(h => h.ChipComponentId = "Chip.AD9208.AD9208Fpga");
                TransactionManager.ExecuteTransaction(load);
                load.TryThrow();

                var fpga = (RegisterChipBase)carrier.Children.OfType<ChipBase>().Single();
                var map = fpga.MemoryMap.RegisterMaps.Single(m => m.Registers.Any(r => r.UniqueId == "LINK0_M_PARAM"));
                int address = map.Registers.Single(r => r.UniqueId == "LINK0_M_PARAM").Address;
                map.MapController.WriteRegister(address, 0x1234);
                Assert.Equal(new BigInteger(0x1234), map.MapController.ReadRegister(address, true));

                var chip = (StandardCaptureChip)board.Children.OfType<ChipBase>().Single();
                ((IDeviceParameter<int>)chip.Parameters["jtx_np_cfg"]).Data = 15;
                var capture = TransactionManager.TransactionBroker.Create<DataCaptureToStoreTransaction>();
                capture.Context = chip;
                TransactionManager.ExecuteTransaction(capture);
                capture.TryThrow();
                var dataSet = chip.Children.OfType<DataAnalysisNode>().Single().History.Single();
                var samples = dataSet.GetSeries<ISampleData>(dataSet.SeriesSources.Single(), "RawSamples");
                Assert.Equal(new[] { 0.0, 1, 2 }, new[] { samples[0], samples[1], samples[2] });
            });
        }

        // The AD9695 board found on the stand-in's ADS8-V1: the image load that its FPGA programming configures loads
        // the ADS8-V1 FPGA chip with the image that the chip's plug-in ships, and a capture is stored in the analysis
        // node of the board's chip.
        [Fact]
        public void AD9695CaptureFromAFoundCarrierIsStored()
        {
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "ADS8V1 0.0.0.1");
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_DAUGHTER", "AD9695-1300EBZ FMC1");
            var host = AdcHost.Load("Board.CsaControllers", "Chip.GenericFpga", "Chip.AD9695", "Board.AD9695");
            host.Container.Install(new SdpHardwareInstaller());
            FoundControllerTests.AddFound(host, (manager, subsystem, carrier, board) =>
            {
                Assert.True(board.TryLookupHandler(StandardHandlerId.FpgaImageLoad, out var load));
                load.TryConfigure<IFpgaImageLoadHandler>(h => h.ChipComponentId = "Chip.AD9695.AD9695FpgaADS8");
                TransactionManager.ExecuteTransaction(load);
                load.TryThrow();
                Assert.True(load.TryGetResult(out bool loaded) && loaded);

                // One converter on four lanes, N' 16 (L 4, M 1, F 1).
                var chip = (StandardCaptureChip)board.Children.OfType<ChipBase>().Single();
                ((IDeviceParameter<int>)chip.Parameters["jtx_l_cfg"]).Data = 3;
                ((IDeviceParameter<int>)chip.Parameters["jtx_np_cfg"]).Data = 15;
                var capture = TransactionManager.TransactionBroker.Create<DataCaptureToStoreTransaction>();
                capture.Context = chip;
                TransactionManager.ExecuteTransaction(capture);
                capture.TryThrow();
                Assert.Single(chip.Children.OfType<DataAnalysisNode>().Single().History);
            });
        }

        // An AD9694 capture found on the stand-in's ADS8-V1 with the AB pair in NSR mode, which bypasses the DDCs:
        // the samples of channel A carry the metadata that their DDC is off.
        [Fact]
        public void AD9694CaptureInNsrModeSaysTheDdcIsOff()
        {
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "ADS8V1 0.0.0.2");
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_DAUGHTER", "AD9694-500EBZ FMC1");
            var host = AdcHost.Load("Board.CsaControllers", "Chip.GenericFpga", "Chip.AD9694", "Board.AD9694");
            host.Container.Install(new SdpHardwareInstaller());
            FoundControllerTests.AddFound(host, (manager, subsystem, carrier, board) =>
            {
                Assert.True(board.TryLookupHandler(StandardHandlerId.FpgaImageLoad, out var load));
                load.TryConfigure<IFpgaImageLoadHandler>(h => h.ChipComponentId = "Chip.AD9694.AD9694Fpga_ADS8");
                TransactionManager.ExecuteTransaction(load);
                load.TryThrow();

                var chip = (StandardCaptureChip)board.Children.OfType<ChipBase>().Single();
                ((IDeviceParameter<int>)chip.Parameters["virtual-parameter-AB-chip_app_mode"]).Data = 7;
                var capture = TransactionManager.TransactionBroker.Create<DataCaptureToStoreTransaction>();
                capture.Context = chip;
                TransactionManager.ExecuteTransaction(capture);
                capture.TryThrow();

                var dataSet = chip.Children.OfType<DataAnalysisNode>().Single().History.Single();
                var samples = dataSet.GetSeries<ISampleData>(dataSet.SeriesSources.Single(s => s.EndsWith(".Channel A")), "RawSamples");
                Assert.True(samples.DataHistory.First().TryGetMetaInfo("IsDDCOn", out bool ddcOn));
                Assert.False(ddcOn);
            });
        }
    }
}

using System;
using System.Linq;
using System.Numerics;
using System.Reflection;
using Castle.MicroKernel.Registration;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Events;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.SdpSupport;
using DortaTor.Csa.Hardware.SdpSupport.Protocol;
using DortaTor.Csa.Transactions;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class CaptureTests
    {
        // The program's DataCaptureToStore on the AD9208 with its ADS8-V1 FPGA chip, on the ADS8-V1 of the SDP API
        // stand-in: ConfigureChannels runs on the capture task, the capture controller fills the FPGA FIFO over the
        // FX3 register commands and reads it through the SDP FPGA data port (the stand-in's counting words), and
        // the channel's samples reach a data set of the chip's analysis node.
        [Fact]
        public void CaptureToStoreReadsTheFpgaFifoIntoTheAnalysisNode()
        {
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "ADS8V1");
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9208");
            host.Container.Register(
                Component.For<ProtocolHandler>().ImplementedBy<CsaFpgaWriteReadHandler>().Named("CsaController." + typeof(CsaFpgaWriteReadHandler).ComponentName()).LifestyleTransient(),
                Component.For<ProtocolHandler>().ImplementedBy<CsaSpiWriteReadHandler>().Named("CsaController." + typeof(CsaSpiWriteReadHandler).ComponentName()).LifestyleTransient());
            var chip = (StandardCaptureChip)host.Chip("Chip.AD9208.AD9208");
            var carrier = new SdpCarrier(host.Container.Resolve<IChipFactory>());
            using (var finder = new CsaControllerFinder(new CarrierRepository(carrier), TransactionManager.TransactionBroker))
            {
                finder.Refresh();
                var item = finder.ControllerList.Single();
                carrier.Controller = (IController)item.GetType().GetProperty("RealController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
                new EvalSubsystem(new EventMediator()).AddComponent(carrier);
                carrier.Add(host.Chip("Chip.AD9208.AD9208FpgaADS8"));
                carrier.Add(chip);
            }

            // One converter on eight lanes, N' 16 (L 8, M 1, F 1).
            ((IDeviceParameter<int>)chip.Parameters["jtx_np_cfg"]).Data = 15;
            ((IDeviceParameter<BigInteger>)chip.Parameters["virtual-parameter-validatedSampleCount"]).Data = 8192;
            var capture = TransactionManager.TransactionBroker.Create<DataCaptureToStoreTransaction>();
            capture.Context = chip;
            TransactionManager.ExecuteTransaction(capture);
            capture.TryThrow();

            var dataSet = chip.Children.OfType<DataAnalysisNode>().Single().History.Single();
            var source = dataSet.SeriesSources.Single();
            Assert.EndsWith(".Channel A", source);
            var samples = dataSet.GetSeries<ISampleData>(source, "RawSamples");
            Assert.Equal(8192, samples.SampleCount);
            Assert.Equal(new[] { 0.0, 1, 8191 }, new[] { samples[0], samples[1], samples[8191] });
        }

        private sealed class CarrierRepository : IEvalComponentRepository
        {
            private readonly SdpCarrier carrier;

            public CarrierRepository(SdpCarrier carrier) => this.carrier = carrier;

            public System.Collections.Generic.IEnumerable<IComponentInfo> ComponentInfoCollection => Enumerable.Empty<IComponentInfo>();

            public IEvalComponentLoader GetComponent(string componentId) => this.carrier;
        }

        /// <summary>
        /// The FPGA carrier's controller board on the SDP controller that the stand-in lists, holding the chips.
        /// </summary>
        private sealed class SdpCarrier : ControllerBoardBase, IControllerComponent, IEvalComponentLoader
        {
            public SdpCarrier(IChipFactory chips)
                : base(chips)
            {
                this.AllowsRename = true;
                this.SetName("ADS8-V1");
            }

            public IController Controller { get; set; }

            public IEvalComponentLoader Clone() => this;

            public IEvalComponent Load() => this;

            IControllerAcquirer IControllerComponent.Acquirer => null;

            public void Add(ChipBase chip) => this.AddChild(chip);
        }
    }
}

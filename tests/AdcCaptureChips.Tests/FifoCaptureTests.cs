using System;
using System.Linq;
using System.Reflection;
using Castle.MicroKernel.Registration;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Events;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.SdpSupport;
using DortaTor.Csa.Hardware.SdpSupport.Protocol;
using DortaTor.Csa.Transactions;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class FifoCaptureTests
    {
        // The AD9208 and its ADS8-V1 FPGA chip on the ADS8-V1 of the SDP API stand-in: the chip's capture controller
        // starts the FPGA FIFO over the FX3 register commands, finds it ready, and reads it through the SDP controller's
        // FPGA data port (CsaFpgaWriteRead) after the FX3 data-path header: the stand-in's counting words.
        [Fact]
        public void CaptureFifoOfTheAdcsFpgaChipIsReadThroughTheSdpDataPort()
        {
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "ADS8V1");
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9208");
            host.Container.Register(
                Component.For<ProtocolHandler>().ImplementedBy<CsaFpgaWriteReadHandler>().Named("CsaController." + typeof(CsaFpgaWriteReadHandler).ComponentName()).LifestyleTransient());
            var chip = (StandardCaptureChip)host.Chip("Chip.AD9208.AD9208");
            var fpga = host.Chip("Chip.AD9208.AD9208FpgaADS8");
            var carrier = new SdpCarrier(host.Container.Resolve<IChipFactory>());
            using (var finder = new CsaControllerFinder(new CarrierRepository(carrier), TransactionManager.TransactionBroker))
            {
                finder.Refresh();
                var item = finder.ControllerList.Single();
                carrier.Controller = (IController)item.GetType().GetProperty("RealController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
                new EvalSubsystem(new EventMediator()).AddComponent(carrier);
                carrier.Add(fpga);
                carrier.Add(chip);
            }

            // The chip's capture controller finds the FPGA chip on the controller that offers the data port, and reads
            // its FIFO (054's HadDataCaptureController and HadFpgaReadFifo; their steps are protected).
            var controller = chip.CaptureController;
            var fpgaChip = controller.GetType().GetMethod("GetFpgaChip", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, null);
            Assert.Same(fpga, fpgaChip);
            var fifo = controller.GetType().GetMethod("CreateFpgaFifo", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, new[] { fpgaChip });
            var fifoType = fifo.GetType();
            fifoType.GetMethod("StartFillBytes", new[] { typeof(long) }).Invoke(fifo, new object[] { 64L });
            Assert.True((bool)fifoType.GetProperty("IsReadyForRead").GetValue(fifo));
            var bytes = (byte[])fifoType.GetMethod("ReadBytes", new[] { typeof(int), typeof(int) }).Invoke(fifo, new object[] { 0, 64 });

            Assert.Equal(64, bytes.Length);
            Assert.Equal(new ushort[] { 0, 1, 2, 31 }, new[] { 0, 1, 2, 31 }.Select(i => BitConverter.ToUInt16(bytes, 2 * i)));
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

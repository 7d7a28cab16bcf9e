using System.Linq;
using Boards.Tests;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.VirtualSupport;
using DortaTor.Csa.Transactions;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class AD9208BoardTests
    {
        // When the carrier loads its FPGA chip, the board binds its AD9208 to it and names it after the carrier:
        // the link the chip is set to reaches the FPGA chip's link registers.
        [Fact]
        public void BoardBindsItsChipToTheCarrierFpga()
        {
            var host = AdcHost.Load("Chip.GenericFpga", "Chip.AD9208", "Board.AD9208");
            var (board, carrier) = host.BoardOnCarrier("AD9208-3000", "ADS8-V1", "Chip.AD9208.AD9208FpgaADS8");
            var chip = board.Children.OfType<ChipBase>().Single();
            var fpga = carrier.Children.OfType<ChipBase>().Single();

            ((IDeviceParameter<int>)chip.Parameters["jtx_m_cfg"]).Data = 1;
            ((IDeviceParameter<int>)chip.Parameters["jtx_l_cfg"]).Data = 3;

            Assert.Equal("ADS8-V1", ((IDeviceParameter<string>)chip.Parameters["virtual-parameter-fpgaName"]).Data);
            Assert.Equal(1, ((IDeviceParameter<int>)fpga.Parameters["link0_m_param"]).Data);
            Assert.Equal(3, ((IDeviceParameter<int>)fpga.Parameters["link0_l_param"]).Data);
        }

        // The virtual subsystem of its board XML (ADS8-V1, then the board) is made a subsystem as AddAttachedHardware
        // makes it: the board loads with the access control that its speed grade override takes.
        [Fact]
        public void VirtualBoardIsBuiltOnItsCarrier()
        {
            var host = AdcHost.Load("Board.CsaControllers", "Chip.GenericFpga", "Chip.AD9208", "Board.AD9208");
            host.Container.Register(Component.For<EventMediator>().LifestyleTransient());
            var factory = host.Container.Resolve<IGenericFactory>();
            var finder = new VirtualFinder(host.Repository, TransactionManager.TransactionBroker, new VirtualizerExtensionPoint(factory));
            var manager = new ControllerManager(new AggregateFinder(factory, new IControllerFinder[] { finder }, host.Repository, TransactionManager.TransactionBroker));
            manager.RefreshControllerList();

            var subsystem = new EvalSystem(factory).CreateSubsystem(((IEvalSystemInfoProvider)manager.ControllerList.Single()).SystemInfo);

            var board = subsystem.Components.OfType<BoardBase>().Single(b => b.Info.ComponentId == "AD9208-3000");
            Assert.Equal("ADS8V1", subsystem.Connections.Single().Source.ParentComponent.Info.ComponentId);
            Assert.Single(board.Children.OfType<ChipBase>());
        }
    }
}

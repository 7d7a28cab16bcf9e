using System;
using System.Linq;
using Boards.Tests;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.App;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.SdpSupport;
using DortaTor.Csa.Hardware.UI.Transactions;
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
            using (var finder = new CsaControllerFinder(host.Repository, TransactionManager.TransactionBroker))
            using (var manager = new ControllerManager(new AggregateFinder(host.Container.Resolve<IGenericFactory>(), new IControllerFinder[] { finder }, host.Repository, TransactionManager.TransactionBroker)))
            {
                host.Container.Register(
                    Component.For<ControllerManager>().Instance(manager),
                    Component.For<IEvalSystemManager>().Instance(new EvalSystemManager { System = new EvalSystem() }),
                    Component.For<AddAttachedHardwareTransaction>().LifestyleTransient());
                manager.RefreshControllerList();
                var add = TransactionManager.TransactionBroker.Create<AddAttachedHardwareTransaction>();
                add.Controller = manager.ControllerList.Single();
                TransactionManager.ExecuteTransaction(add);
                add.TryThrow();

                var subsystem = add.Result;
                var carrier = subsystem.Components.OfType<ControllerBoardBase>().Single();
                var board = subsystem.Components.OfType<BoardBase>().Single(b => b != carrier);
                Assert.Equal("Board.AD9694.AD9694Board", board.GetType().FullName);
                Assert.True(manager.IsControllerAcquired(add.Controller));
                Assert.Equal(add.Controller.HardwareId, carrier.Controller.HardwareId);
                var connection = subsystem.Connections.Single();
                Assert.Equal(new object[] { carrier, "FMC-P1", board }, new object[] { connection.Source.ParentComponent, connection.Source.InstanceName, connection.Target.ParentComponent });

                BoardHost.Run(board, "@CheckPll");
                Assert.True(board.Children.OfType<ChipBase>().Single().Parameters.FindParameter<bool>("check-status").Data);
            }
        }
    }
}

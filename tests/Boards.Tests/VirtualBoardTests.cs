using System.IO;
using System.Linq;
using System.Numerics;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.App;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Hardware.VirtualSupport;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Transactions;
using Xunit;

namespace Boards.Tests
{
    /// <summary>
    /// A board that runs without hardware: the virtual controller that 167's finder lists for the virtual subsystem
    /// of its shipped board XML (the SDP-B, then the AD5667R), added as the attached-hardware view adds it, and
    /// kept in a session of the program's session elements.
    /// </summary>
    public class VirtualBoardTests
    {
        // The subsystems' event mediators as the UI installer registers them.
        private readonly BoardHost host = BoardHost.Load(
            c => c.Register(Component.For<EventMediator>().LifestyleTransient()), "Chip.AD5667R", "Board.CsaControllers", "Board.AD5667R");
        private readonly ControllerManager manager;

        public VirtualBoardTests()
        {
            var factory = this.host.Container.Resolve<IGenericFactory>();
            var finder = new VirtualFinder(this.host.Repository, TransactionManager.TransactionBroker, new VirtualizerExtensionPoint(factory));
            this.manager = new ControllerManager(new AggregateFinder(factory, new IControllerFinder[] { finder }, this.host.Repository, TransactionManager.TransactionBroker));
            this.manager.RefreshControllerList();
        }

        private EvalSubsystem AddVirtualBoard(IEvalSystemManager systems)
        {
            var controller = this.manager.ControllerList.Single(c => c.AttachmentCategory == ControllerAttachmentCategory.Virtual
                && ((IEvalSystemInfoProvider)c).SystemInfo.Components.Any(b => ((IComponentInfoProvider)b).Info.ComponentId == "AD5667R"));
            var add = new AddAttachedHardwareTransaction(systems, this.manager) { Controller = controller };
            TransactionManager.ExecuteTransaction(add);
            add.TryThrow();
            return add.Result;
        }

        private static ChipBase Chip(EvalSubsystem subsystem) =>
            subsystem.Components.OfType<BoardBase>().Single(b => b.Info.ComponentId == "AD5667R").Children.OfType<ChipBase>().Single();

        private static IDeviceParameter<BigInteger> Input(EvalSubsystem subsystem) => (IDeviceParameter<BigInteger>)Chip(subsystem).Parameters["DAC_INPUT_B"];

        [Fact]
        public void VirtualBoardIsBuiltOnItsVirtualControllerWhoseRegistersItsChipWrites()
        {
            var systems = new EvalSystemManager { System = new EvalSystem(this.host.Container.Resolve<IGenericFactory>()) };

            var subsystem = this.AddVirtualBoard(systems);

            var carrier = subsystem.Components.OfType<ControllerBoardBase>().Single();
            Assert.Equal("SDPB", carrier.Info.ComponentId);
            Assert.Equal(ControllerAttachmentState.Attached, carrier.Controller.AttachmentState);
            Assert.Same(carrier, Assert.Single(subsystem.Connections).Source.ParentComponent);
            Input(subsystem).Data = 0xBEEF;
            var map = ((RegisterChipBase)Chip(subsystem)).MemoryMap.RegisterMaps.Single(m => m.Registers.Any(r => r.UniqueId == "DAC_INPUT_B_REG"));
            Assert.Equal(new BigInteger(0xBEEF), map.MapController.ReadRegister(map.Registers.Single(r => r.UniqueId == "DAC_INPUT_B_REG").Address, true));
        }

        [Fact]
        public void ReopenedSessionHoldsItsBoardsWithTheirRegisterValues()
        {
            var systems = new EvalSystemManager();
            var controllers = new ControllerSessionElement("Controllers", 1, systems);
            var sessions = new SessionManager(new SessionRootElement(new ISessionElement[]
            {
                new EvalSystemSessionElement("EvalSystem", 0, systems, new ObjectStore(), this.host.Container.Resolve<IGenericFactory>()),
                controllers,
            }));
            sessions.OpenSession();
            var added = this.AddVirtualBoard(systems);
            Input(added).Data = 0xBEEF;
            var hardwareId = added.Components.OfType<IControllerComponent>().Single().Controller.HardwareId;
            var file = Path.GetTempFileName();

            sessions.SaveActiveSessionAs(file);
            sessions.OpenSession(file);

            var subsystem = Assert.Single(systems.System.Children);
            Assert.Equal(new[] { "SDPB", "AD5667R" }, subsystem.Components.Cast<BoardBase>().Select(b => b.Info.ComponentId));
            Assert.Same(subsystem.Components.First(), Assert.Single(subsystem.Connections).Source.ParentComponent);
            Assert.Equal(new BigInteger(0xBEEF), Input(subsystem).Data);
            // The controller is acquired again by the hardware id saved for the controller board's path.
            Assert.Equal(hardwareId, controllers[subsystem.Components.OfType<IControllerComponent>().Single().GetPath()]);
            File.Delete(file);
        }
    }
}

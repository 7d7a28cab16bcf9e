/*
 * Each test gets its own host, because xUnit makes a new instance per test, and the constructor
 * registers the virtual finder, opens a session and refreshes the controller list. AddVirtualBoard
 * runs the add-attached-hardware transaction for the virtual controller whose system includes the
 * AD5667R board. Two helpers then find that board's chip and its DAC_INPUT_B parameter. One test
 * checks that a value written to the parameter reads back through the register map's controller.
 * The other saves the session, reopens it, and checks that the boards, the connection and the
 * value are still there.
 */
using System.IO;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Transactions;
using Xunit;

namespace Boards.Tests
{
    /// <summary>
    /// A board that runs without hardware: the virtual controller that 167's finder lists for the virtual subsystem
    /// of its shipped board XML (the SDP-B, then the AD5667R), added as the attached-hardware view adds it, and
    /// kept in a session of the program's session registrations.
    /// </summary>
    public class VirtualBoardTests
    {
        private readonly BoardHost host = BoardHost.Load("Chip.AD5667R", "Board.CsaControllers", "Board.AD5667R");
        private readonly ISessionManager sessions;
        private readonly ControllerManager manager;

        public VirtualBoardTests()
        {
            // The finder is registered before the refresh, so the controller list includes its
            // virtual controllers.
            SessionHost.RegisterVirtualFinder(this.host.Container);
            this.sessions = SessionHost.OpenNewSession(this.host.Container);
            // OpenNewSession registers ControllerManager when the container lacks it, so this
            // resolve must come after that call.
            this.manager = this.host.Container.Resolve<ControllerManager>();
            this.manager.RefreshControllerList();
        }

        /// <summary>
        /// The manager is resolved on every access rather than stored, so after a reopen this reads
        /// the system the reopened session holds.
        /// </summary>
        private IEvalSystemManager Systems => this.host.Container.Resolve<IEvalSystemManager>();

        private EvalSubsystem AddVirtualBoard()
        {
            var add = TransactionManager.TransactionBroker.Create<AddAttachedHardwareTransaction>();
            // Single throws unless exactly one virtual controller's system lists a component whose
            // id is AD5667R.
            add.Controller = this.manager.ControllerList.Single(c => c.AttachmentCategory == ControllerAttachmentCategory.Virtual
                && ((IEvalSystemInfoProvider)c).SystemInfo.Components.Any(b => ((IComponentInfoProvider)b).Info.ComponentId == "AD5667R"));
            TransactionManager.ExecuteTransaction(add);
            // TryThrow runs before Result is read, so a failed add stops the test here.
            add.TryThrow();
            return add.Result;
        }

        /// <summary>
        /// Single throws unless the subsystem holds exactly one AD5667R board and that board has
        /// exactly one chip.
        /// </summary>
        private static ChipBase Chip(EvalSubsystem subsystem) =>
            subsystem.Components.OfType<BoardBase>().Single(b => b.Info.ComponentId == "AD5667R").Children.OfType<ChipBase>().Single();

        private static IDeviceParameter<BigInteger> Input(EvalSubsystem subsystem) => (IDeviceParameter<BigInteger>)Chip(subsystem).Parameters["DAC_INPUT_B"];

        [Fact]
        public void VirtualBoardIsBuiltOnItsVirtualControllerWhoseRegistersItsChipWrites()
        {
            var subsystem = this.AddVirtualBoard();

            var carrier = subsystem.Components.OfType<ControllerBoardBase>().Single();
            Assert.Equal("SDPB", carrier.Info.ComponentId);
            Assert.Equal(ControllerAttachmentState.Attached, carrier.Controller.AttachmentState);
            // The only connection starts at the SDPB controller board, which ties the chip's board
            // to its controller.
            Assert.Same(carrier, Assert.Single(subsystem.Connections).Source.ParentComponent);
            Input(subsystem).Data = 0xBEEF;
            // The register is found through the map that holds DAC_INPUT_B_REG and read back by
            // its address through that map's controller. The value checked is therefore what the
            // controller returns, not what the parameter holds.
            var map = ((RegisterChipBase)Chip(subsystem)).MemoryMap.RegisterMaps.Single(m => m.Registers.Any(r => r.UniqueId == "DAC_INPUT_B_REG"));
            Assert.Equal(new BigInteger(0xBEEF), map.MapController.ReadRegister(map.Registers.Single(r => r.UniqueId == "DAC_INPUT_B_REG").Address, true));
        }

        [Fact]
        public void ReopenedSessionHoldsItsBoardsWithTheirRegisterValues()
        {
            var added = this.AddVirtualBoard();
            Input(added).Data = 0xBEEF;
            var file = Path.GetTempFileName();
            // The controller restore facilitator asks the user which controller a reopened virtual board takes, in a WPF
            // dialog that Mono cannot show: it is off here.
            ((ControllerRestoreFacilitator)this.host.Container.Resolve<ISessionRequiredAction>()).Enabled = false;

            this.sessions.SaveActiveSessionAs(file);
            // The session is reopened from the file it was just saved to.
            this.sessions.OpenSession(file);

            var subsystem = Assert.Single(this.Systems.System.Children);
            // The controller board comes before the AD5667R board, which the next line relies on
            // when it takes First() as the connection's source.
            Assert.Equal(new[] { "SDPB", "AD5667R" }, subsystem.Components.Cast<BoardBase>().Select(b => b.Info.ComponentId));
            Assert.Same(subsystem.Components.First(), Assert.Single(subsystem.Connections).Source.ParentComponent);
            // 0xBEEF here comes from the saved file, not from the parameter set before saving.
            Assert.Equal(new BigInteger(0xBEEF), Input(subsystem).Data);
            File.Delete(file);
        }
    }
}

using System.Linq;
using Boards.Tests;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Remoting;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Hardware.VirtualSupport;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Remoting.Clients;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Tests;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Remoting.Clients.Tests
{
    /// <summary>
    /// The remote-control client against the program's request executor, over the virtual AD5667R board added as the
    /// attached-hardware view adds it to the session's evaluation system.
    /// </summary>
    public sealed class RemoteControlTests
    {
        // The server's client key: the port it listens on.
        private const int Port = 2357;

        private readonly BoardHost host = BoardHost.Load(
            c =>
            {
                // The core's transaction manager, broker and standard ids, and the session's evaluation system.
                c.Install(new TransactionsInstaller(), new SessionInstaller());
                // As the application and UI installers register them (they name WPF views; its polling manager needs WPF).
                c.Register(Component.For<ObjectStore>().LifestyleSingleton(), Component.For<EventMediator>().LifestyleTransient(), Component.For<IPollingManager>().Instance(new NoPolling()));
                // As the evaluation and hardware installers register them (they name WPF views); GetDevices under its standard id.
                c.Register(Component.For<DefaultScriptParser>().LifeStyle.Singleton, Component.For<IRequestExecutor>().ImplementedBy<RequestExecutor>().LifeStyle.Singleton);
                c.Register(Component.For<WriteRegisterTransaction>().Named(typeof(WriteRegisterTransaction).ComponentName()), Component.For<ReadRegisterTransaction>().Named(typeof(ReadRegisterTransaction).ComponentName()));
                c.Register(Component.For<GetDevicesTransaction>().Named(typeof(GetDevicesTransaction).ComponentName()));
                c.Resolve<IStandardTransactionIdLookup>().TransactionsDict[StandardTransactionId.GetDevices] = typeof(GetDevicesTransaction).ComponentName();
                // Copied from HardwareInstaller (it names WPF types): the virtual boards' finder, the controller manager over
                // the registered finders, and the transaction that adds found hardware.
                c.Register(Component.For<ExtensionPoint, VirtualizerExtensionPoint>().LifestyleSingleton(), Component.For<IControllerFinder>().ImplementedBy<VirtualFinder>().LifestyleSingleton());
                c.Register(Component.For<ControllerManager>().LifestyleSingleton(), Component.For<ExtensionPoint, AggregateFinder>().LifestyleSingleton());
                c.Register(Component.For<AddAttachedHardwareTransaction>().Named(typeof(AddAttachedHardwareTransaction).ComponentName()));
            },
            "Chip.AD5667R", "Board.CsaControllers", "Board.AD5667R");

        private readonly TransactionManager transactions;
        private readonly EvalSubsystem subsystem;
        private readonly ExecutorClient client;

        public RemoteControlTests()
        {
            this.transactions = this.host.Container.Resolve<TransactionManager>();
            this.host.Container.Resolve<ISessionElement>().Open();
            var manager = this.host.Container.Resolve<ControllerManager>();
            manager.RefreshControllerList();
            var add = TransactionManager.TransactionBroker.Create<AddAttachedHardwareTransaction>();
            add.Controller = manager.ControllerList.Single(c => ((IEvalSystemInfoProvider)c).SystemInfo.Components.Any(b => ((IComponentInfoProvider)b).Info.ComponentId == "AD5667R"));
            TransactionManager.ExecuteTransaction(add);
            add.TryThrow();
            this.subsystem = add.Result;
            this.client = new ExecutorClient(this.host.Container.Resolve<IRequestExecutor>());
        }

        private ChipBase Chip => this.subsystem.Components.OfType<BoardBase>().SelectMany(b => b.Children).OfType<ChipBase>().Single();

        [Fact]
        public void TheClientReadsTheExecutorsRepliesAndWritesAndReadsARegisterOfTheVirtualBoard()
        {
            Assert.Contains("Context is " + this.host.Container.Resolve<ObjectStore>().RootNode.GetScriptingPath(), this.client.Send("GET CONTEXT"));

            this.client.ContextPath = this.Chip.GetScriptingPath();
            Assert.Equal(this.Chip.GetScriptingPath(), this.client.ContextPath);
            Assert.Contains("Transaction ran successfully.", this.client.WriteRegister(1, 0xBEEF));
            Assert.Contains("Value=\"0beef\"", this.client.ReadRegister(1));

            this.client.DebuggingEnabled = true;
            Assert.True(this.client.DebuggingEnabled);

            var refused = Assert.Throws<AceOperationException>(() => this.client.ContextPath = "99");
            Assert.Equal("Error setting context to \"99\".", refused.Message);
        }

        [Fact]
        public void AMacroRecordedAcrossARemoteSetContextByNumberHoldsNoDeviceLookup()
        {
            var store = this.host.Container.Resolve<ObjectStore>();
            var macros = new MacroViewModel(new MacroManager(store), store, this.transactions, null, null);
            var macro = new Macro { Name = "Remote" };
            macros.AddMacro(macro);
            macros.CurrentMacro = macro;
            macros.IsRecording = true;

            this.client.ContextPath = "1";
            this.client.Run(this.Chip.GetScriptingPath(), "ReadRegister Address='d1");
            macros.IsRecording = false;

            Assert.Contains("ReadRegister", Assert.Single(macro.MacroCommands).Command);
        }

        /// <summary>
        /// The remote-control client, each request handed to the program's executor as RemotingService hands it over on
        /// the UI thread: as it is, or with forceXml for ProcessRequestWithXml (under Mono there is no WPF dispatcher, and
        /// the service answers nothing).
        /// </summary>
        private sealed class ExecutorClient : RequestClient
        {
            private readonly IRequestExecutor executor;

            public ExecutorClient(IRequestExecutor executor)
            {
                this.executor = executor;
            }

            protected override string DoSendReceive(string request, bool forceXml) =>
                forceXml ? this.executor.ProcessRequest(Port, request, true) : this.executor.ProcessRequest(Port, request);
        }
    }
}

/*
 * Runs the program's scriptable hardware transactions end to end against a Windsor container set
 * up like the application's. A plug-in folder is written to a temporary directory, and the
 * controller manager finds controllers only through the virtual finder. The constructor registers
 * the plug-in host and extension points, installs the transaction services and loads the
 * Board.Test plug-in. It then builds the controller manager and the evaluation system, registers
 * the transactions and refreshes controllers, so each test starts with one virtual controller for
 * the TESTCTRL and TESTDB subsystem. Tests create transactions through the static
 * TransactionManager broker, either through Run, which rethrows a failure, or directly when the
 * failure itself is under test. Results are read from the controller manager, the nested
 * SystemManager's evaluation system and each transaction's Result, error and Context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Evaluation.Remoting;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Hardware.VirtualSupport;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.App.Installers;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Hardware.UI.Tests
{
    /// <summary>
    /// The scriptable hardware transactions, run through the program's controller manager over the
    /// virtual finder, with a board plug-in whose controller board names a virtual subsystem.
    /// </summary>
    public sealed class HardwareTransactionTests : IDisposable
    {
        // A controller board whose virtual subsystem holds it and a daughter board.
        private const string Manifest = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Plugin xmlns=""DortaTor/Csa/Plugins/Extensions/Extensions.xsd"">
  <Extensions>
    <Extension Id=""TESTCTRL"" Service=""DortaTor.Csa.Evaluation.IEvalComponent, DortaTor.Csa.Evaluation"" Implementation=""DortaTor.Csa.Evaluation.Boards.ControllerBoardBase, DortaTor.Csa.Evaluation.Boards"">
      <Configuration>
        <ControllerBoard xmlns=""DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd"">
          <Info ComponentId=""TESTCTRL"" Name=""Test Controller"" Usage=""Controller"" VirtualSubsystem=""TESTCTRL,TESTDB"" />
        </ControllerBoard>
      </Configuration>
    </Extension>
    <Extension Id=""TESTDB"" Service=""DortaTor.Csa.Evaluation.IEvalComponent, DortaTor.Csa.Evaluation"" Implementation=""DortaTor.Csa.Evaluation.Boards.BoardBase, DortaTor.Csa.Evaluation.Boards"">
      <Configuration>
        <Board xmlns=""DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd"">
          <Info ComponentId=""TESTDB"" Name=""Test Daughter"" />
        </Board>
      </Configuration>
    </Extension>
  </Extensions>
</Plugin>";

        /// <summary>
        /// A folder unique to each test instance under the temp path, so plug-in folders written by
        /// different tests do not collide; Dispose deletes it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "hwuitests-" + Guid.NewGuid().ToString("N"));
        private readonly IWindsorContainer container;
        private readonly ControllerManager controllerManager;
        private readonly SystemManager systemManager = new SystemManager();
        /// <summary>
        /// The store goes into the container and to the RequestExecutor, and holds the evaluation
        /// system under the name EvalSystem.
        /// </summary>
        private readonly ObjectStore store = new ObjectStore();

        public HardwareTransactionTests()
        {
            Directory.CreateDirectory(this.folder);
            var programFolder = ApplicationDataPathSettings.ExecutableFolderPath;
            // The board repository file shipped beside the test assembly is copied into the
            // program's executable folder, overwriting any copy already there.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BoardRepository.xml"), Path.Combine(programFolder, "BoardRepository.xml"), true);

            // The plug-in host and the evaluation installer's board repository and chip extension points, as the application
            // core and that installer set them up; the device blocks (the installer's are WPF) and the component factory are the test's.
            this.container = new WindsorContainer();
            this.container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            // The collection sub-resolver lets components take collections of every registered
            // implementation of a service, and its second argument allows those collections to be
            // empty.
            this.container.Kernel.Resolver.AddSubResolver(new CollectionResolver(this.container.Kernel, true));
            // PluginXmlCache is one singleton under both its own type and IXmlCache, so the
            // PluginRepository built below uses the same cache as the container.
            this.container.Register(Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton());
            this.container.Register(Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>());
            this.container.Register(Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>());
            this.container.Register(Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>());
            this.container.Register(Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>());
            this.container.Register(Component.For<IDeviceBlockFactory>().ImplementedBy<Fakes.NoDeviceBlocks>());
            this.container.Register(Component.For<IEvalComponentFactory>().ImplementedBy<Fakes.ComponentFactory>());
            // BoardRepository is one singleton serving both as an extension point and as the
            // component repository, so the boards the plug-in declares are the ones VirtualFinder
            // reads.
            this.container.Register(Component.For<ExtensionPoint, IEvalComponentRepository>().ImplementedBy<BoardRepository>().LifestyleSingleton());
            this.container.Register(Component.For<ExtensionPoint, DortaTor.Csa.Evaluation.Chips.IChipFactory>().ImplementedBy<DortaTor.Csa.Evaluation.Chips.ChipExtensionPoint>());
            this.container.Register(Component.For<ExtensionPoint, DortaTor.Csa.Evaluation.Chips.Interfaces.IRegisterControllerFactory>().ImplementedBy<DortaTor.Csa.Evaluation.Chips.RegisterControllerExtensionPoint>());
            // The transaction services of the program's TransactionsInstaller, with its standard-id lookup; the manager is
            // started as the core's startable facility starts it, and polls nothing (the UI installer's polling needs WPF).
            this.container.Register(Component.For<IPollingManager>().Instance(new NoPolling()));
            this.container.Install(new TransactionsInstaller());
            // The broker is taken now because the virtual finder and the aggregate finder below
            // need it.
            var broker = this.container.Resolve<ITransactionBroker>();
            // Resolving TransactionManager starts it; the returned instance is not kept, because
            // the tests reach the manager through its static members.
            this.container.Resolve<TransactionManager>();

            // The folder name joins the package id and version, which the nuspec written inside
            // repeats.
            var pluginFolder = Path.Combine(this.folder, "Board.Test.1.0.0");
            Directory.CreateDirectory(pluginFolder);
            File.WriteAllText(Path.Combine(pluginFolder, "Board.Test.nuspec"), @"<?xml version=""1.0""?>
<package xmlns=""http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd""><metadata><id>Board.Test</id><version>1.0.0</version><authors>DortaTor</authors><description>Board.Test</description></metadata></package>");
            File.WriteAllText(Path.Combine(pluginFolder, "Board.Test.extensions.xml"), Manifest);
            // The repository is built only to load this one folder, which hands the manifest's
            // TESTCTRL and TESTDB extensions to the extension point manager.
            new PluginRepository(this.container.Resolve<PluginFactoryBase>(), null, this.container.Resolve<ExtensionPointManager>(), this.container.Resolve<PluginXmlCache>())
                .LoadPlugin(new PluginFolderInfo(pluginFolder));

            var boards = this.container.Resolve<IEvalComponentRepository>();
            // The virtual finder is the only finder given to the aggregate, so the manager's
            // controllers come from plug-in VirtualSubsystem entries and not from attached
            // hardware.
            var virtualFinder = new VirtualFinder(boards, broker, new VirtualizerExtensionPoint(this.container.Resolve<IGenericFactory>()));
            this.controllerManager = new ControllerManager(new AggregateFinder(this.container.Resolve<IGenericFactory>(), new IControllerFinder[] { virtualFinder }, boards, broker));
            this.store.AddAsChild(this.systemManager.System, "EvalSystem");

            // These are registered after construction so that transactions resolved from the
            // container share the test's controller manager, system manager and store; the
            // transient lifestyle gives each Create a fresh transaction.
            this.container.Register(
                Component.For<ControllerManager>().Instance(this.controllerManager),
                Component.For<IEvalSystemManager>().Instance(this.systemManager),
                Component.For<ObjectStore>().Instance(this.store),
                Component.For<AddVirtualPluginTransaction>().LifestyleTransient(),
                Component.For<AddAttachedHardwareTransaction>().LifestyleTransient(),
                Component.For<ListHardwareIdsTransaction>().LifestyleTransient(),
                Component.For<ListAddedVirtualPluginsTransaction>().LifestyleTransient(),
                Component.For<ReleaseControllerTransaction>().LifestyleTransient(),
                Component.For<AcquireFirstControllerTransaction>().LifestyleTransient(),
                Component.For<RefreshControllersTransaction>().LifestyleTransient(),
                Component.For<GetDevicesTransaction>().Named(GetDevicesName));

            // The refresh lets the controller manager discover the virtual controller, which every
            // test expects to be in ControllerList from the start.
            Run<RefreshControllersTransaction>(t => { });
        }

        public void Dispose()
        {
            // The container is disposed, which releases what it created, before the temp folder
            // holding the plug-ins is deleted recursively.
            this.container.Dispose();
            Directory.Delete(this.folder, true);
        }

        // HardwareInstaller's GetDevices registration, copied (it names WPF views, so it cannot be installed here): its
        // AddStandard enters the standard id in TransactionsInstaller's lookup, which takes an id once a process, as the
        // program installs once; so it runs once for all these tests.
        private static readonly string GetDevicesName = typeof(GetDevicesTransaction).AddStandard(DortaTor.Csa.Transactions.StandardTransactionId.GetDevices);

        /// <summary>
        /// Creates a transaction of type T from the broker, lets the caller set its properties,
        /// executes it and calls TryThrow, so a failed transaction fails the test; the transaction
        /// is returned so its Result can be read.
        /// </summary>
        private static T Run<T>(Action<T> configure)
            where T : Transaction
        {
            var transaction = TransactionManager.TransactionBroker.Create<T>();
            configure(transaction);
            TransactionManager.ExecuteTransaction(transaction);
            transaction.TryThrow();
            return transaction;
        }

        [Fact]
        public void VirtualPluginIsAddedAsASubsystemThatHoldsItsAcquiredController()
        {
            // Assert.Single also checks that the refresh found exactly one controller.
            var controller = Assert.Single(this.controllerManager.ControllerList);
            Assert.Equal(ControllerAttachmentCategory.Virtual, controller.AttachmentCategory);
            // ListHardwareIds returns the hardware ids of the listed controllers, here just the
            // one.
            Assert.Equal(new[] { controller.HardwareId }, Run<ListHardwareIdsTransaction>(t => { }).Result);

            // The plug-in is named by its board's display name, Test Daughter, not by its
            // extension id TESTDB.
            var added = Run<AddVirtualPluginTransaction>(t => { t.EvalBoard = "Test Daughter"; t.AddAll = true; });

            // Exactly one subsystem now exists, and the add transaction's Result is the array of
            // names of the subsystems it added.
            var subsystem = Assert.Single(this.systemManager.System.Children);
            Assert.Equal(new[] { subsystem.Name }, added.Result);
            // The controller board inside the new subsystem holds a controller with the listed
            // controller's hardware id, now attached and acquired by the manager.
            var controllerBoard = subsystem.Components.OfType<IControllerComponent>().Single();
            Assert.Equal(ControllerAttachmentState.Attached, controllerBoard.Controller.AttachmentState);
            Assert.Equal(controller.HardwareId, controllerBoard.Controller.HardwareId);
            Assert.True(this.controllerManager.IsControllerAcquired(controller));
            // Added virtual plug-ins are listed by the same display name they were added under.
            Assert.Equal(new[] { "Test Daughter" }, Run<ListAddedVirtualPluginsTransaction>(t => { }).Result);
        }

        [Fact]
        public void RemoteSetContextByNumberTakesTheDeviceAtThatPositionOfTheDeviceList()
        {
            Run<AddVirtualPluginTransaction>(t => { t.EvalBoard = "Test Daughter"; t.AddAll = true; });
            // The executor runs script text against the store through the same static broker that
            // the transactions use.
            var executor = new RequestExecutor(TransactionManager.TransactionBroker, this.store, new DefaultScriptParser());

            // SET CONTEXT picks a device by its position in the device list, counted from 0, so 1
            // means the second entry, the daughter board.
            var answer = executor.ProcessRequest(1, "SET CONTEXT 1");

            // The boards of the subsystem (no chips): the controller board, then the daughter board.
            var daughter = this.systemManager.System.Children.Single().Components.ElementAt(1);
            // Each GetDevices entry is the component's name followed by its scripting path in
            // parentheses; entry 1 belongs to the daughter board.
            Assert.Equal(daughter.Name + " (" + daughter.GetScriptingPath() + ")", Run<GetDevicesTransaction>(t => { }).Result.ElementAt(1));
            // The reply names the new context by the daughter board's scripting path.
            Assert.Equal("Context set to " + daughter.GetScriptingPath(), answer);
        }

        [Fact]
        public void ControllerOfASubsystemIsReleasedAndAcquiredAgain()
        {
            Run<AddVirtualPluginTransaction>(t => { t.EvalBoard = "Test Daughter"; t.AddAll = true; });
            // The release and acquire transactions take the controller board component as their
            // Context, not the controller itself.
            var controllerBoard = this.systemManager.System.Children.Single().Components.OfType<IControllerComponent>().Single();
            var controller = this.controllerManager.ControllerList.Single();

            // Releasing detaches the board's controller and ends the manager's acquisition of it.
            Run<ReleaseControllerTransaction>(t => t.Context = controllerBoard);

            Assert.False(this.controllerManager.IsControllerAcquired(controller));
            Assert.Equal(ControllerAttachmentState.Detached, controllerBoard.Controller.AttachmentState);

            // Acquiring reattaches the same controller the manager listed and marks it acquired
            // again.
            Run<AcquireFirstControllerTransaction>(t => t.Context = controllerBoard);

            Assert.Equal(ControllerAttachmentState.Attached, controllerBoard.Controller.AttachmentState);
            Assert.True(this.controllerManager.IsControllerAcquired(controller));
        }

        [Fact]
        public void AcquiringWithNoControllerContextFailsAndIsReportedWithoutContext()
        {
            // Created and executed directly rather than through Run, because Run would rethrow the
            // failure this test expects.
            var acquire = TransactionManager.TransactionBroker.Create<AcquireFirstControllerTransaction>();

            TransactionManager.ExecuteTransaction(acquire);

            Assert.True(acquire.HasException);
            // Context stays null after the failure, so the error is reported without a context.
            Assert.Null(acquire.Context);
        }

        [Fact]
        public void AddingAPluginThatNoControllerHoldsFailsNamingIt()
        {
            // Executed directly for the same reason, because the failure is what the test checks.
            var add = TransactionManager.TransactionBroker.Create<AddVirtualPluginTransaction>();
            add.EvalBoard = "No Such Board";
            add.AddAll = true;

            TransactionManager.ExecuteTransaction(add);

            Assert.True(add.HasException);
            // The error message names the plug-in that could not be found.
            Assert.Equal("Could not locate plug-in named No Such Board.", add.ErrorCause.Message);
            // A failed add leaves the evaluation system without any subsystem.
            Assert.Empty(this.systemManager.System.Children);
        }

        // A system of two controller boards, the second found on two attached controllers: the first is acquired and the
        // add completes, and the second is left for the user to acquire.
        [Fact]
        public void AddingASystemWhoseSecondControllerMatchesTwoControllersAcquiresTheFirstOnly()
        {
            // A second plug-in folder is written into the same temp folder and loaded the same way
            // as in the constructor.
            var pluginFolder = Path.Combine(this.folder, "Board.Test2.1.0.0");
            Directory.CreateDirectory(pluginFolder);
            File.WriteAllText(Path.Combine(pluginFolder, "Board.Test2.nuspec"), @"<?xml version=""1.0""?>
<package xmlns=""http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd""><metadata><id>Board.Test2</id><version>1.0.0</version><authors>DortaTor</authors><description>Board.Test2</description></metadata></package>");
            File.WriteAllText(Path.Combine(pluginFolder, "Board.Test2.extensions.xml"), @"<?xml version=""1.0"" encoding=""utf-8""?>
<Plugin xmlns=""DortaTor/Csa/Plugins/Extensions/Extensions.xsd"">
  <Extensions>
    <Extension Id=""TESTCTRL2"" Service=""DortaTor.Csa.Evaluation.IEvalComponent, DortaTor.Csa.Evaluation"" Implementation=""DortaTor.Csa.Evaluation.Boards.ControllerBoardBase, DortaTor.Csa.Evaluation.Boards"">
      <Configuration><ControllerBoard xmlns=""DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd""><Info ComponentId=""TESTCTRL2"" Name=""Second Controller"" Usage=""Controller"" /></ControllerBoard></Configuration>
    </Extension>
    <Extension Id=""TESTPRI"" Service=""DortaTor.Csa.Evaluation.IEvalComponent, DortaTor.Csa.Evaluation"" Implementation=""DortaTor.Csa.Evaluation.Boards.BoardBase, DortaTor.Csa.Evaluation.Boards"">
      <Configuration><Board xmlns=""DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd""><Info ComponentId=""TESTPRI"" Name=""Two Controllers"" VirtualSubsystem=""TESTCTRL,TESTCTRL2,TESTDB"" /></Board></Configuration>
    </Extension>
    <Extension Id=""TESTSEC1"" Service=""DortaTor.Csa.Evaluation.IEvalComponent, DortaTor.Csa.Evaluation"" Implementation=""DortaTor.Csa.Evaluation.Boards.BoardBase, DortaTor.Csa.Evaluation.Boards"">
      <Configuration><Board xmlns=""DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd""><Info ComponentId=""TESTSEC1"" Name=""Second 1"" VirtualSubsystem=""TESTCTRL2,TESTCTRL,TESTDB"" /></Board></Configuration>
    </Extension>
    <Extension Id=""TESTSEC2"" Service=""DortaTor.Csa.Evaluation.IEvalComponent, DortaTor.Csa.Evaluation"" Implementation=""DortaTor.Csa.Evaluation.Boards.BoardBase, DortaTor.Csa.Evaluation.Boards"">
      <Configuration><Board xmlns=""DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd""><Info ComponentId=""TESTSEC2"" Name=""Second 2"" VirtualSubsystem=""TESTCTRL2,TESTCTRL,TESTDB"" /></Board></Configuration>
    </Extension>
  </Extensions>
</Plugin>");
            new PluginRepository(this.container.Resolve<PluginFactoryBase>(), null, this.container.Resolve<ExtensionPointManager>(), this.container.Resolve<PluginXmlCache>())
                .LoadPlugin(new PluginFolderInfo(pluginFolder));
            // Refreshing again lets the virtual finder list controllers for the new plug-in's
            // systems as well.
            Run<RefreshControllersTransaction>(t => { });
            // Single requires exactly one match: a system of three components whose controller
            // component is TESTCTRL, which the two-component Test Controller system cannot match.
            var primary = this.controllerManager.ControllerList.Single(c => c.SystemInfo.Components.Count() == 3 && c.ControllerComponentInfo.ComponentId == "TESTCTRL");

            // AddAttachedHardware takes the controller object itself, not a board name, and
            // returns the subsystem it built.
            var subsystem = Run<AddAttachedHardwareTransaction>(t => t.Controller = primary).Result;

            // The subsystem's controllers are mapped by component id to their attachment state;
            // ToDictionary would throw if two shared an id.
            var controllers = subsystem.Components.OfType<IControllerComponent>().ToDictionary(c => c.Controller.ControllerComponentInfo.ComponentId, c => c.Controller.AttachmentState);
            Assert.Equal(ControllerAttachmentState.Attached, controllers["TESTCTRL"]);
            Assert.Equal(ControllerAttachmentState.Detached, controllers["TESTCTRL2"]);
        }

        /// <summary>
        /// What the hardware monitor lists and shows in its status line for a failed transaction.
        /// </summary>
        [Fact]
        public void FailedTransactionIsReportedWithItsContextAndName()
        {
            Run<AddVirtualPluginTransaction>(t => { t.EvalBoard = "Test Daughter"; t.AddAll = true; });
            var subsystem = this.systemManager.System.Children.Single();
            // The add has not run yet and holds no error, and building a TransactionError from it
            // raises ArgumentException.
            var add = TransactionManager.TransactionBroker.Create<AddVirtualPluginTransaction>();
            add.EvalBoard = "No Such Board";
            Assert.Throws<ArgumentException>(() => new TransactionError(add, subsystem));
            TransactionManager.ExecuteTransaction(add);

            // Built after the failure, with the existing subsystem as its context, since the add
            // transaction's own Context was never set.
            var error = new TransactionError(add, subsystem);

            Assert.Same(subsystem, error.WeakContext);
            Assert.True(error.IsContextAware);
            Assert.Equal("Could not locate plug-in named No Such Board.", error.ErrorMessage);
            // FormattedMessage joins the context name, the transaction name without its leading @
            // characters and the failure time as unpadded hours, minutes and seconds, so a failure
            // at 9:05:03 ends in "Failed at 9:05:03".
            Assert.Equal($"{error.ContextName} - {add.Name.TrimStart('@')}, Failed at {error.LastOccuredAt:H:mm:ss}", error.FormattedMessage);
            Assert.Equal(subsystem.Name, error.ContextName);
        }

        /// <summary>
        /// The session's evaluation system (the program's manager is part of the session layer).
        /// </summary>
        private sealed class SystemManager : IEvalSystemManager
        {
            public event EventHandler SystemChanged;

            public EvalSystem System { get; } = new EvalSystem();

            /// <summary>
            /// HasSystem is always true and System never changes, so every transaction finds this
            /// one system.
            /// </summary>
            public bool HasSystem => true;
        }
    }
}

/*
 * Loads chip and board plug-ins, written as package folders under a temporary folder, into a
 * Windsor container set up like the application's, and checks the boards that the board repository
 * builds from them. Each test writes its manifests, often altering BoardManifest by string
 * replacement, then creates a fresh container, loads the plug-in folders through a
 * PluginRepository, and resolves IEvalComponentRepository to get boards by component id. Boards
 * are then put into an EvalSubsystem to check parenting, connections and hardware state, or
 * serialized and restored to check chip selection. The nested classes take the place of a
 * controller, its connector end, the device block factory and the component factory. The
 * executable folder's BoardRepository.xml is shared by all tests and is rewritten each time a
 * container is created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Boards.Tests
{
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so every test gets its own plug-in
    /// folder, and Dispose removes that folder after the test.
    /// </summary>
    public class BoardTests : IDisposable
    {
        // A chip plug-in and a board plug-in whose board holds the chip, a GPIO port of two pins and a sequence.
        private const string ChipManifest = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Plugin xmlns=""DortaTor/Csa/Plugins/Extensions/Extensions.xsd"">
  <Extensions>
    <Extension Id=""TESTCHIP"" Service=""DortaTor.Csa.Evaluation.Chips.ChipBase, DortaTor.Csa.Evaluation.Chips"" Implementation=""DortaTor.Csa.Evaluation.Chips.Standard.StandardMemoryChip, DortaTor.Csa.Evaluation.Chips"">
      <Configuration>
        <Chip xmlns=""DortaTor/Csa/Evaluation/Chips/Standard/StandardMemoryChip.xsd"">
          <Info ComponentId=""TESTCHIP""><Name>Test Chip</Name></Info>
        </Chip>
      </Configuration>
    </Extension>
  </Extensions>
</Plugin>";

        /// <summary>
        /// The board refers to its chip as "Chip.Test.TESTCHIP", which joins the chip plug-in's id
        /// to its extension id. Tests change this manifest with string Replace on the exact text of
        /// the ChipReferences element and of the ChipReference line. Replace leaves the text
        /// unchanged when it finds no match, so editing that text here would quietly leave those
        /// tests on the plain board.
        /// </summary>
        private const string BoardManifest = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Plugin xmlns=""DortaTor/Csa/Plugins/Extensions/Extensions.xsd"">
  <Extensions>
    <Extension Id=""TESTBOARD"" Service=""DortaTor.Csa.Evaluation.IEvalComponent, DortaTor.Csa.Evaluation"" Implementation=""DortaTor.Csa.Evaluation.Boards.BoardBase, DortaTor.Csa.Evaluation.Boards"">
      <Configuration>
        <Board xmlns=""DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd"">
          <Info ComponentId=""TESTBOARD"" Name=""Test Board"" />
          <ChipReferences>
            <ChipReference ComponentId=""Chip.Test.TESTCHIP"" />
          </ChipReferences>
          <Sequence Id=""ReadSettings"" Name=""ReadSettings"" />
          <GpioPortDefinitions xmlns=""DortaTor/Csa/Evaluation/Gpio/GpioPortDefinition.xsd"">
            <PortDefinition Name=""Port A"" UniqueId=""port-a"" Data=""0x1"">
              <Pins>
                <Pin Name=""RESET"" Direction=""Output"" PinMode=""Write"" />
                <Pin Name=""READY"" Direction=""Input"" PinMode=""Read"" />
              </Pins>
            </PortDefinition>
          </GpioPortDefinitions>
        </Board>
      </Configuration>
    </Extension>
  </Extensions>
</Plugin>";

        /// <summary>
        /// A GUID in "N" form (32 hex digits, no dashes) keeps the folders of separate test
        /// instances apart under the shared temp path.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "boardtests-" + Guid.NewGuid().ToString("N"));

        public BoardTests()
        {
            // The folder is created here, so WritePlugin only has to add the package subfolders.
            Directory.CreateDirectory(this.folder);
        }

        /// <summary>
        /// The delete is recursive because the folder holds the package subfolders and their files.
        /// </summary>
        public void Dispose() => Directory.Delete(this.folder, true);

        /// <summary>
        /// The container as the application core and its evaluation installer set it up, with no device blocks in place
        /// of the installer's diagram block factory (WPF) and the test's component factory in place of EvalComponentFactory.
        /// </summary>
        private static IWindsorContainer CreateContainer()
        {
            // The repository reads the shipped BoardRepository.xml from the program folder; under the test host
            // that folder is not the test's output folder.
            var programFolder = ApplicationDataPathSettings.ExecutableFolderPath;
            // Overwrite is on because the file may already exist, including the content that
            // PlaceholderInASubsystemTakesTheBoardAndItsConnectorWhenThePluginLoads writes there.
            // Each new container therefore starts from the shipped repository again.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BoardRepository.xml"), Path.Combine(programFolder, "BoardRepository.xml"), true);

            var container = new WindsorContainer();
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            // With allowEmptyCollections true, Castle fills array and enumerable constructor
            // arguments with every registered component of the element type. When none are
            // registered, it passes an empty collection instead of failing.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            // PluginXmlCache is registered under both IXmlCache and its own class, as a singleton.
            // The PluginXmlCache the tests resolve for PluginRepository is therefore the same
            // instance other components get for IXmlCache.
            container.Register(Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton());
            container.Register(Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>());
            container.Register(Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>());
            // Castle asks ILazyComponentLoader services for any component that has no registration
            // of its own.
            container.Register(Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>());
            container.Register(Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>());
            container.Register(Component.For<IDeviceBlockFactory>().ImplementedBy<NoDeviceBlocks>());
            container.Register(Component.For<IEvalComponentFactory>().ImplementedBy<ComponentFactory>());
            // A single BoardRepository instance serves both as an extension point and as
            // IEvalComponentRepository. The boards it takes in while plug-ins load are therefore
            // the ones the tests see when they resolve the repository.
            container.Register(Component.For<ExtensionPoint, IEvalComponentRepository>().ImplementedBy<BoardRepository>().LifestyleSingleton());
            container.Register(Component.For<ExtensionPoint, IChipFactory>().ImplementedBy<ChipExtensionPoint>());
            container.Register(Component.For<ExtensionPoint, IRegisterControllerFactory>().ImplementedBy<RegisterControllerExtensionPoint>());
            // The sequence is transient and named by its component name, so every board that lists
            // a ReadSettings sequence gets its own instance, whose Context can then be that board.
            container.Register(Component.For<StandardReadSettingsSequence>().Named(typeof(StandardReadSettingsSequence).ComponentName()).LifestyleTransient());
            // The manager is not kept; only what its constructor does is needed before
            // transactions run.
            new TransactionManager(new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser()), new NoPolling());
            return container;
        }

        /// <summary>
        /// Lays out a package folder "&lt;id&gt;.1.0.0" holding a nuspec and
        /// "&lt;id&gt;.extensions.xml" with the manifest. The tests pass the same
        /// "&lt;id&gt;.1.0.0" path to PluginFolderInfo, so the folder name and the nuspec version
        /// must stay in step.
        /// </summary>
        private void WritePlugin(string id, string manifest)
        {
            var pluginFolder = Path.Combine(this.folder, id + ".1.0.0");
            Directory.CreateDirectory(pluginFolder);
            File.WriteAllText(Path.Combine(pluginFolder, id + ".nuspec"), $@"<?xml version=""1.0""?>
<package xmlns=""http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd""><metadata><id>{id}</id><version>1.0.0</version><authors>DortaTor</authors><description>{id}</description></metadata></package>");
            File.WriteAllText(Path.Combine(pluginFolder, id + ".extensions.xml"), manifest);
        }

        [Fact]
        public void BoardOfAPluginIsBuiltWithItsChipGpioPortAndSequencesInASubsystem()
        {
            this.WritePlugin("Chip.Test", ChipManifest);
            this.WritePlugin("Board.Test", BoardManifest);
            var container = CreateContainer();
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(this.folder, "Chip.Test.1.0.0")));
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(this.folder, "Board.Test.1.0.0")));
            var boards = container.Resolve<IEvalComponentRepository>();

            Assert.Contains(boards.ComponentInfoCollection, i => i.ComponentId == "TESTBOARD");
            // GetComponent gives a loader, and Load builds the board from the configuration of the
            // loaded plug-in.
            var board = Assert.IsType<BoardBase>(boards.GetComponent("TESTBOARD").Load());
            var subsystem = new EvalSubsystem(new EventMediator());
            subsystem.AddComponent(board);

            // Adding the board to the subsystem makes the subsystem its parent.
            Assert.Same(subsystem, board.Parent);
            Assert.Equal("Test Board", board.Info.Name);
            // The single chip reference yields exactly one chip child, built from the chip
            // plug-in's configuration, so it carries the name from the chip manifest.
            var chip = Assert.IsType<StandardMemoryChip>(board.Children.OfType<ChipBase>().Single());
            Assert.Equal("Test Chip", chip.Name);

            // The port's pins come in definition order: RESET is the output, READY the input; its data is 0x1.
            var port = board.Ports.Single();
            Assert.Equal("Port A", port.Name);
            // Direction holds one bit per pin in definition order, set for outputs. RESET (bit 0)
            // is an output and READY (bit 1) an input, which gives 0b01 = 1.
            Assert.Equal(BigInteger.One, port.Direction);
            // Data comes from the hex Data attribute "0x1" of the port definition.
            Assert.Equal(BigInteger.One, port.Data);
            // The port is also listed among the board's parameters.
            Assert.Contains(port, board.Parameters);

            // The manifest's Sequence Id "ReadSettings" maps to DeviceSequenceId.ReadSettings and
            // resolves to the container's transient StandardReadSettingsSequence.
            Assert.True(board.Sequences.TryGetSequence(DeviceSequenceId.ReadSettings, out var readSettings));
            Assert.IsType<StandardReadSettingsSequence>(readSettings);
            Assert.Same(board, readSettings.Context);
        }

        [Fact]
        public void BoardRestoresTheSelectedChipOfAGroupFromItsSavedSession()
        {
            this.WritePlugin("Chip.Test", ChipManifest);
            // Two references to the same chip under one SelectionGroupId form a group of two
            // choices, and the board holds one of them as a child at a time.
            this.WritePlugin("Board.Test", BoardManifest.Replace(@"<ChipReference ComponentId=""Chip.Test.TESTCHIP"" />", @"<ChipReference ComponentId=""Chip.Test.TESTCHIP"" SelectionGroupId=""Chip"" /><ChipReference ComponentId=""Chip.Test.TESTCHIP"" SelectionGroupId=""Chip"" />"));
            var container = CreateContainer();
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(this.folder, "Chip.Test.1.0.0")));
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(this.folder, "Board.Test.1.0.0")));
            var boards = container.Resolve<IEvalComponentRepository>();
            var saved = Assert.IsType<BoardBase>(boards.GetComponent("TESTBOARD").Load());
            // One group gives exactly one int selector parameter; setting it to 1 picks the second
            // reference.
            saved.ChipSelectorParameters.OfType<IDeviceParameter<int>>().Single().Data = 1;
            var session = saved.SerializeNode();

            // A second Load gives a separate board whose selector has not been set, so the checks
            // below show that the value came from the session.
            var board = Assert.IsType<BoardBase>(boards.GetComponent("TESTBOARD").Load());
            board.DeSerializeNode(session);

            Assert.Equal(1, board.ChipSelectorParameters.OfType<IDeviceParameter<int>>().Single().Data);
            // Both choices are the same chip, so the second carries "_1" after the chip's name;
            // only the selected chip is a child.
            Assert.Equal("Test Chip_1", board.Children.OfType<ChipBase>().Single().Name);
        }

        [Fact]
        public void BoardTakenOffItsControllerReportsItsHardwareUnavailable()
        {
            this.WritePlugin("Chip.Test", ChipManifest);
            // No plug-in here defines the connector type "connector.sdp", so it must come from the
            // shipped BoardRepository.xml that CreateContainer copies. A board on an unknown type
            // is refused, as BoardOnAConnectorTypeTheRepositoryLacksIsRefused shows.
            this.WritePlugin("Board.Test", BoardManifest.Replace(@"<ChipReferences>", @"<Connectors><Connector Name=""J1"" ConnectorReferenceId=""connector.sdp"" Direction=""Target"" /></Connectors><ChipReferences>"));
            var container = CreateContainer();
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(this.folder, "Chip.Test.1.0.0")));
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(this.folder, "Board.Test.1.0.0")));
            var board = Assert.IsType<BoardBase>(container.Resolve<IEvalComponentRepository>().GetComponent("TESTBOARD").Load());
            // ControllerNode reports an attached USB controller.
            var controller = new ControllerNode();
            var subsystem = new EvalSubsystem(new EventMediator());
            subsystem.AddComponent(controller);
            subsystem.AddComponent(board);
            var target = board.Connectors.Single();
            // The source end reuses the target's connector info, so SourceConnector.IsConnectable
            // sees matching type ids.
            var connection = subsystem.CreateConnection(new SourceConnector(controller, target.Info), target);
            // While the board is connected to an attached controller, it counts as real hardware.
            Assert.Equal(HardwareVirtualState.Hardware, ((IVirtualStateControl)board.StateControl).IsVirtual);

            subsystem.RemoveConnection(connection);

            // Removing the connection leaves both the virtual state and the current state
            // Unavailable.
            Assert.Equal(HardwareVirtualState.Unavailable, ((IVirtualStateControl)board.StateControl).IsVirtual);
            Assert.Equal(HardwareState.Unavailable, board.StateControl.CurrentState);
        }

        [Fact]
        public void BoardOnAConnectorTypeTheRepositoryLacksIsRefused()
        {
            // No chip plug-in is loaded here; the board is refused for its connector type alone.
            this.WritePlugin("Board.Bad", BoardManifest.Replace(@"<ChipReferences>", @"<Connectors><Connector Name=""J1"" ConnectorReferenceId=""NOSUCHTYPE"" Direction=""Target"" /></Connectors><ChipReferences>"));
            var container = CreateContainer();
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(this.folder, "Board.Bad.1.0.0")));
            var boards = container.Resolve<IEvalComponentRepository>();

            // Neither the plug-in-qualified id nor the bare extension id finds the refused board.
            // Both give null, unlike an id that never appeared, which gives an UnknownBoard
            // placeholder.
            Assert.Null(boards.GetComponent("Board.Bad.TESTBOARD"));
            Assert.Null(boards.GetComponent("TESTBOARD"));
            Assert.DoesNotContain(boards.ComponentInfoCollection, i => i.ComponentId == "TESTBOARD");
        }

        [Fact]
        public void BoardOnAConnectorTypeThatAPluginAddsIsTaken()
        {
            // A plug-in extension whose configuration is a ConnectorInfo element adds the
            // connector type "plugin-con" to the repository.
            this.WritePlugin("Connector.Test", @"<Plugin xmlns=""DortaTor/Csa/Plugins/Extensions/Extensions.xsd""><Extensions>
  <Extension Id=""TESTCON"" Service=""DortaTor.Csa.Evaluation.IEvalComponent, DortaTor.Csa.Evaluation"" Implementation=""DortaTor.Csa.Evaluation.Boards.BoardBase, DortaTor.Csa.Evaluation.Boards"">
    <Configuration><ConnectorInfo ConnectorTypeId=""plugin-con"" xmlns=""DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd""><Name>Plug-in connector</Name><Description /></ConnectorInfo></Configuration>
  </Extension>
</Extensions></Plugin>");
            this.WritePlugin("Board.Test", BoardManifest.Replace(@"<ChipReferences>", @"<Connectors><Connector Name=""J1"" ConnectorReferenceId=""plugin-con"" Direction=""Target"" /></Connectors><ChipReferences>"));
            var container = CreateContainer();
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            // The connector plug-in is loaded before the board that names its type.
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(this.folder, "Connector.Test.1.0.0")));
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(this.folder, "Board.Test.1.0.0")));

            Assert.Contains(container.Resolve<IEvalComponentRepository>().ComponentInfoCollection, i => i.ComponentId == "TESTBOARD");
        }

        [Fact]
        public void UnknownBoardIdGivesAPlaceholderThatLoadsNoBoard()
        {
            // No plug-ins are loaded, so the repository knows only what the shipped file holds.
            var boards = CreateContainer().Resolve<IEvalComponentRepository>();

            var loader = boards.GetComponent("NOBOARD");

            // An unknown id gives an UnknownBoard placeholder rather than null. The placeholder
            // loads nothing and is not listed among the component infos.
            Assert.IsType<UnknownBoard>(loader);
            Assert.Null(loader.Load());
            Assert.DoesNotContain(boards.ComponentInfoCollection, i => i.ComponentId == "NOBOARD");
        }

        [Fact]
        public void PlaceholderInASubsystemTakesTheBoardAndItsConnectorWhenThePluginLoads()
        {
            // The container is created first because CreateContainer copies the shipped
            // BoardRepository.xml over the file written next. The repository singleton is resolved
            // only after that file is in place.
            var container = CreateContainer();
            // A program folder whose repository knows the connector type of the board.
            File.WriteAllText(Path.Combine(ApplicationDataPathSettings.ExecutableFolderPath, "BoardRepository.xml"), @"<BoardRepository xmlns=""DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd"">
  <ConnectorInfoCollection><ConnectorInfo ConnectorTypeId=""test-con""><Name>Test connector</Name><Description /></ConnectorInfo></ConnectorInfoCollection>
  <Boards />
</BoardRepository>");
            var boards = container.Resolve<IEvalComponentRepository>();
            // Before any plug-in is loaded, "TESTBOARD" is unknown and gives a placeholder that
            // can still join a subsystem.
            var placeholder = Assert.IsType<UnknownBoard>(boards.GetComponent("TESTBOARD"));
            var controllerConnector = new DigitalConnector { ConnectorReferenceId = "test-con", InstanceName = "J0", Direction = ConnectorDirection.Source };
            var subsystem = new EvalSubsystem(new EventMediator());
            subsystem.AddComponent(placeholder);
            // MakeConnector gives the placeholder a target connector of the controller connector's
            // type, so the two can be connected.
            subsystem.CreateConnection(controllerConnector, placeholder.MakeConnector(controllerConnector, ConnectorDirection.Target));

            this.WritePlugin("Chip.Test", ChipManifest);
            this.WritePlugin("Board.Test", BoardManifest.Replace(@"<ChipReferences>", @"<Connectors><Connector Name=""J1"" ConnectorReferenceId=""test-con"" Direction=""Target"" /></Connectors><ChipReferences>"));
            // The plug-ins are loaded only after the placeholder is connected; the same
            // placeholder object then takes on the board, as the checks below show.
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(this.folder, "Chip.Test.1.0.0")));
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(this.folder, "Board.Test.1.0.0")));

            // The placeholder's connector (named after its type) is replaced on the connection by the board's J1.
            Assert.Equal("Test Board", placeholder.Info.Name);
            var connection = subsystem.Connections.Single();
            // The controller's source end stays on the connection unchanged.
            Assert.Same(controllerConnector, connection.Source);
            Assert.Same(placeholder.Connectors.Single(), connection.Target);
            Assert.Equal("J1", connection.Target.InstanceName);
        }

        /// <summary>
        /// An attached USB controller on a controller board, with its connector end.
        /// </summary>
        private sealed class ControllerNode : ObjectNode<IObjectNode, IObjectNode>, IControllerComponent, IController
        {
            public ControllerNode()
            {
                this.AllowsRename = true;
                this.SetName("Controller");
            }

            /// <summary>
            /// Declared for the interface; nothing here raises it.
            /// </summary>
            public event EventHandler SystemInfoChanged;

            public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

            /// <summary>
            /// The node serves as its own controller.
            /// </summary>
            public IController Controller => this;

            public IControllerAcquirer Acquirer => null;

            /// <summary>
            /// The node lists no connectors of its own; the tests build its end with
            /// SourceConnector instead.
            /// </summary>
            public IEnumerable<IEvalConnector> Connectors => Enumerable.Empty<IEvalConnector>();

            public IComponentInfo Info => null;

            public IEvalSystemInfo SystemInfo => null;

            public ControllerAttachmentCategory AttachmentCategory => ControllerAttachmentCategory.Usb;

            /// <summary>
            /// The node always reports Attached, the state in which the connected board counts as
            /// hardware in BoardTakenOffItsControllerReportsItsHardwareUnavailable.
            /// </summary>
            public ControllerAttachmentState AttachmentState => ControllerAttachmentState.Attached;

            public IComponentInfo ControllerComponentInfo => null;

            public string HardwareId => "USB&1";

            public IProtocolHandlerManager ProtocolHandlerManager => null;

            public IOperationMonitor Status => null;

            public IEvalSystemComparer SystemComparer => null;

            public bool IsHidden => false;

            public bool IsLocked => false;

            public int DefaultMilliTimeout { get; set; }

            public void Identify()
            {
            }

            /// <summary>
            /// The node offers no further interfaces: the target is always null and the result
            /// false.
            /// </summary>
            public bool TryGetInterface<T>(out T target) where T : class
            {
                target = null;
                return false;
            }

            /// <summary>
            /// Locking and unlocking do nothing here.
            /// </summary>
            public void Lock()
            {
            }

            public void Lock(int milliTimeout)
            {
            }

            public void Unlock()
            {
            }

            public void RefreshSystemInfo()
            {
            }

            public void Dispose()
            {
            }
        }

        private sealed class SourceConnector : IEvalConnector
        {
            /// <summary>
            /// The source end of a connection for the given parent, always named J0.
            /// </summary>
            public SourceConnector(IEvalComponent parent, IConnectorInfo info)
            {
                this.ParentComponent = parent;
                this.Info = info;
            }

            public ConnectorDirection Direction => ConnectorDirection.Source;

            public IConnectorInfo Info { get; }

            public string InstanceName => "J0";

            public IEvalComponent ParentComponent { get; }

            /// <summary>
            /// Returns itself rather than a copy.
            /// </summary>
            public IEvalConnector Clone() => this;

            /// <summary>
            /// Connectability is decided by connector type id alone; direction and name are not
            /// compared.
            /// </summary>
            public bool IsConnectable(IEvalConnector other) => other.Info.ConnectorTypeId == this.Info.ConnectorTypeId;
        }

        private sealed class NoDeviceBlocks : IDeviceBlockFactory
        {
            /// <summary>
            /// Returns null for every device model element, so no device blocks are made.
            /// </summary>
            public IDeviceBlock CreateDeviceBlock(XElement deviceModelElement) => null;
        }

        /// <summary>
        /// Creates the components of plug-in extensions by their extension id.
        /// </summary>
        private sealed class ComponentFactory : IEvalComponentFactory
        {
            private readonly IGenericFactory factory;

            /// <summary>
            /// The generic factory comes from the container.
            /// </summary>
            public ComponentFactory(IGenericFactory factory)
            {
                this.factory = factory;
            }

            /// <summary>
            /// Resolves by extension id and casts the result to IEvalComponent.
            /// </summary>
            public IEvalComponent GetById(string componentId) => this.factory.GetById<IEvalComponent>(componentId);

            public bool TryGetById(string componentId, out IEvalComponent component)
            {
                // A null result counts as not found; an exception from the generic factory is not
                // caught and reaches the caller.
                component = this.GetById(componentId);
                return component != null;
            }

            public void Release(IEvalComponent component) => this.factory.Release(component);

            /// <summary>
            /// There is nothing to dispose here; the generic factory belongs to the container.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}

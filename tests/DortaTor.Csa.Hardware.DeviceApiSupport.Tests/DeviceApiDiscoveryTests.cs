/*
 * Tests how the Hardware.DeviceApiSupport plug-in finds a platform and describes it. ClientFactory
 * creates the generic platform and TestBoard by client type id. Repository knows one controller
 * board, GenericController, whose connector P1 refers to a board the repository does not know.
 * Against a StandInPlatformServer on a local TCP port, PlatformSystemInfoBuilder joins the board
 * the platform reports to that controller. The finder tests install the plug-in into a Windsor
 * container with the test's connection settings and resolve one finder from the AggregateFinder.
 * They subscribe to ControllerAttached before Refresh and wait for the event on a
 * ManualResetEventSlim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using DortaTor.Csa.DeviceApiSupport;
using DortaTor.Csa.DeviceApiSupport.Factories;
using DortaTor.Csa.DeviceApiSupport.Resources;
using DortaTor.Csa.DeviceApiSupport.ServerManagers;
using DortaTor.Csa.DeviceApiSupport.Tests;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Tests;
using DortaTor.Csa.Transactions;
using DortaTor.EvalClient;
using DortaTor.EvalClient.Tests;
using DortaTor.Hermes.Transports;
using DortaTor.Peitho;
using Xunit;

namespace DortaTor.Csa.Hardware.DeviceApiSupport.Tests
{
    /// <summary>
    /// The client type id matches the id the factory accepts for boards and the BoardName the
    /// server reports in the system info test.
    /// </summary>
    [Client(ClientTypeId = "TestBoard")]
    public class TestBoard : BaseBoard
    {
        /// <summary>
        /// The board gets this factory as its device factory, and that factory's device lookup
        /// throws for every id.
        /// </summary>
        public TestBoard(ExecutionContextBase executionContext, IClientFactory<BaseDevice> deviceFactory) : base(executionContext, deviceFactory) { }
        /// <summary>
        /// The board declares no device types.
        /// </summary>
        public override List<Type> DeviceTypes => new List<Type>();
        public override string Name => "TestBoard";
    }

    /// <summary>
    /// Hands out the generic platform and the test board by client type id, as the client assemblies' factory does.
    /// </summary>
    internal sealed class ClientFactory : IClientFactory<BasePlatform>, IClientFactory<BaseBoard>, IClientFactory<BaseDevice>,
        IServerManagerFactory, ITypeFactory<IClientInitializer>, ITypeFactory<IPlatformUpdater>
    {
        /// <summary>
        /// Only "generic" yields a platform, built with this factory so it can create boards in
        /// turn; any other id throws ComponentCreationException.
        /// </summary>
        public BasePlatform GetById(string id, ExecutionContextBase executionContext) =>
            id == "generic" ? new GenericPlatform(executionContext, this) : throw new ComponentCreationException(id);
        /// <summary>
        /// Only "TestBoard" yields a board; devices, server managers, client initializers and
        /// platform updaters throw for every id.
        /// </summary>
        BaseBoard IClientFactory<BaseBoard>.GetById(string id, ExecutionContextBase executionContext) =>
            id == "TestBoard" ? new TestBoard(executionContext, this) : throw new ComponentCreationException(id);
        BaseDevice IClientFactory<BaseDevice>.GetById(string id, ExecutionContextBase executionContext) => throw new ComponentCreationException(id);
        public ServerManagerBase GetById(string id, ServerResourceProviderBase serverResourceProvider, PlatformProperties platformProperties) => throw new ComponentCreationException(id);
        IClientInitializer ITypeFactory<IClientInitializer>.GetById(string id) => throw new ComponentCreationException(id);
        IPlatformUpdater ITypeFactory<IPlatformUpdater>.GetById(string id) => throw new ComponentCreationException(id);
        /// <summary>
        /// Platforms and boards are disposed on release; the other kinds have nothing to release.
        /// </summary>
        public void Release(BasePlatform instance) => instance.Dispose();
        public void Release(BaseBoard instance) => instance.Dispose();
        public void Release(BaseDevice instance) { }
        public void Release(ServerManagerBase instance) { }
        public void Release(IClientInitializer instance) { }
        public void Release(IPlatformUpdater instance) { }
    }

    /// <summary>
    /// Stands in for the board repository that the board plug-ins fill: one controller board for the
    /// "generic" platform, with a connector that takes boards the repository does not know.
    /// </summary>
    internal sealed class Repository : IEvalComponentRepository
    {
        /// <summary>
        /// HardwareId "generic" ties this controller to the generic platform; its one connector,
        /// P1, is a source whose reference id "unknown" names no board in the repository.
        /// </summary>
        private readonly ControllerBoardLoader controller = new ControllerBoardLoader
        {
            Info = new BoardInfo { ComponentId = "GenericController", HardwareId = "generic", Name = "Generic controller" },
            Connectors = new[] { new DigitalConnector { ConnectorReferenceId = "unknown", InstanceName = "P1", Direction = ConnectorDirection.Source } }
        };

        /// <summary>
        /// Returns a new array on each call, holding only the controller's info.
        /// </summary>
        public IEnumerable<IComponentInfo> ComponentInfoCollection => new[] { controller.Info };

        /// <summary>
        /// The controller id gets controller.Clone() rather than the field itself; any other id,
        /// TestBoard included, gets an UnknownBoard for that id.
        /// </summary>
        public IEvalComponentLoader GetComponent(string componentId) =>
            componentId == "GenericController" ? (IEvalComponentLoader)controller.Clone() : new UnknownBoard(componentId);
    }

    public class DeviceApiDiscoveryTests
    {
        /// <summary>
        /// Shared by all tests; it serves both the platform services and the validators of each
        /// Ethernet configuration.
        /// </summary>
        private static readonly PlatformPropertiesManager PropertiesManager = new PlatformPropertiesManager();

        /// <summary>
        /// One ClientFactory serves the platform builder and all three extension points, so they
        /// all resolve ids the same way.
        /// </summary>
        private static PlatformProviderServices Services()
        {
            var factory = new ClientFactory();
            return new PlatformProviderServices(new PlatformBuilder(factory), PropertiesManager,
                new ServerManagerExtensionPoint(factory), new ClientInitializerExtensionPoint(factory), new PlatformUpdaterExtensionPoint(factory));
        }

        /// <summary>
        /// The finders of the plug-in Hardware.DeviceApiSupport with the hardware installer's AggregateFinder line, copied,
        /// and, for what the hardware and DeviceApi installers register for them, the test's connection settings and
        /// platform services and stand-ins for the broker and the board repository.
        /// </summary>
        private static WindsorContainer InstallPlugin(EthernetServerConfiguration ethernet, SerialPortConfiguration serial) =>
            PluginContainer.Install(
                "Hardware.DeviceApiSupport",
                Component.For<ExtensionPoint, AggregateFinder>().LifestyleSingleton(),
                Component.For<IEvalComponentRepository>().Instance(new Repository()),
                Component.For<ITransactionBroker>().Instance(TransactionBroker.Empty()),
                Component.For<EthernetServerConfiguration>().Instance(ethernet),
                Component.For<SerialPortConfiguration>().Instance(serial),
                Component.For<PlatformProviderServices>().Instance(Services()));

        [Fact]
        public void SystemInfoJoinsTheReportedBoardToTheController()
        {
            // The server reports TestBoard as its board, so the platform built over it holds that
            // board.
            using (var server = new StandInPlatformServer { BoardName = "TestBoard" })
            {
                // The transport connects to the server's port on the loopback address; errors are
                // thrown and nothing is logged.
                var context = new RootExecutionContext(Transports.CreateDefaultTcpTransport("127.0.0.1:" + server.EndPoint.Port)) { ErrorHandler = new ServerExceptionThrower(), Logger = new Peitho.EmptyLogger() };
                // No settings are passed, so the platform is built from what the server reports
                // through the context.
                var platform = new PlatformBuilder(new ClientFactory()).CreatePlatform(null, context);

                var info = new PlatformSystemInfoBuilder(new Repository()).CreateSystemInfo(platform);

                // The controller comes first, then the reported board.
                Assert.Equal(new[] { "GenericController", "TestBoard" }, info.Components.Select(c => ((IComponentInfoProvider)c).Info.ComponentId));
                // The only connection runs from the controller's P1 connector to the reported
                // board, the last component.
                var connection = info.Connections.Single();
                Assert.Equal("P1", connection.Source.InstanceName);
                Assert.Same(info.Components.Last(), connection.Target.ParentComponent);
            }
        }

        [Fact]
        public void APlatformWithoutControllerBoardIsRefused()
        {
            // The platform is generic, but the empty repository holds no controller board for it.
            using (var server = new StandInPlatformServer { PlatformName = "generic" })
            {
                var context = new RootExecutionContext(Transports.CreateDefaultTcpTransport("127.0.0.1:" + server.EndPoint.Port)) { ErrorHandler = new ServerExceptionThrower(), Logger = new Peitho.EmptyLogger() };
                var platform = new PlatformBuilder(new ClientFactory()).CreatePlatform(null, context);
                var emptyRepository = new EmptyRepository();

                // Without a controller board no system info can be built, and the builder throws
                // InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => new PlatformSystemInfoBuilder(emptyRepository).CreateSystemInfo(platform));
            }
        }

        /// <summary>
        /// Lists no components and turns every id into an UnknownBoard, so no controller board can
        /// be found.
        /// </summary>
        private sealed class EmptyRepository : IEvalComponentRepository
        {
            public IEnumerable<IComponentInfo> ComponentInfoCollection => Enumerable.Empty<IComponentInfo>();
            public IEvalComponentLoader GetComponent(string componentId) => new UnknownBoard(componentId);
        }

        [Fact]
        public void EthernetFinderFindsThePlatformServerOnThisMachine()
        {
            using (var server = new StandInPlatformServer())
            {
                // PropertiesManager is the validator provider for platforms found through this
                // configuration.
                var configuration = new EthernetServerConfiguration(new IPlatformValidatorProvider[] { PropertiesManager });
                // The configuration starts with exactly one server row, which is pointed at the
                // local server.
                var row = configuration.Settings.Items.GetSetting("Servers").Items.Single();
                row.Items.GetSetting("HostIP").Value = "127.0.0.1";
                row.Items.GetSetting("Port").Value = server.EndPoint.Port.ToString();
                // The handler stores the controller before setting this event, so once Wait
                // returns true, found holds it.
                var attached = new ManualResetEventSlim();
                IController found = null;

                using (var container = InstallPlugin(configuration, new SerialPortConfiguration()))
                {
                    // The container's aggregate holds exactly one Ethernet finder, picked out by
                    // type.
                    var finder = container.Resolve<AggregateFinder>().Finders.OfType<EthernetControllerFinder>().Single();
                    // The handler is attached before Refresh, so an attach that happens at once is
                    // not missed.
                    finder.ControllerAttached += (s, e) => { found = e.ControllerSource; attached.Set(); };
                    finder.Refresh();

                    // Waits up to 20 seconds for the finder to reach the server.
                    Assert.True(attached.Wait(20000));
                    // The hardware id joins the DeviceApi protocol name, the transport and the
                    // host:port that the row names.
                    Assert.Equal(ControllerProtocolNames.DeviceApi + ":TCP - 127.0.0.1:" + server.EndPoint.Port, found.HardwareId);
                    Assert.Equal("GenericController", found.ControllerComponentInfo.ComponentId);
                    // The found controller's system info holds the controller and the reported
                    // board.
                    Assert.Equal(2, ((IEvalSystemInfoProvider)found).SystemInfo.Components.Count());
                }
            }
        }

        [Fact]
        public void ASettingsChangeAfterTheFinderIsDisposedIsTakenQuietly()
        {
            var configuration = new EthernetServerConfiguration(new IPlatformValidatorProvider[] { PropertiesManager });
            // Ethernet is turned off in these settings before the plug-in is installed.
            configuration.Settings.Items.GetSetting("EthernetEnabled").Value = "False";

            using (var container = InstallPlugin(configuration, new SerialPortConfiguration()))
            {
                var finder = container.Resolve<AggregateFinder>().Finders.OfType<EthernetControllerFinder>().Single();
                finder.Refresh();
                // Disposal follows Refresh at once.
                finder.Dispose();

                // The worker ends soon after disposal; settings saved before and after that change nothing.
                for (var i = 0; i < 20; i++)
                {
                    Thread.Sleep(50);
                    // Twenty saves 50 ms apart cover about a second after disposal; the test
                    // passes if none of them throws.
                    configuration.Settings.SaveSettings();
                }
            }
        }

        [Fact]
        public void SerialFinderFindsThePlatformOnAConfiguredPort()
        {
            // The line is built on the server's endpoint and provides the port number and name
            // that the serial settings and the expected id use.
            using (var server = new StandInPlatformServer())
            using (var line = new PtyPlatform(server.EndPoint))
            {
                var configuration = new SerialPortConfiguration();
                // A port row with number, protocol and enabled flag, added to the Ports list of
                // the serial configuration.
                var row = new ConfigurationSetting("Port");
                row.AddItem(new ConfigurationSetting("Number", line.PortNumber.ToString()));
                row.AddItem(new ConfigurationSetting("Protocol", "5"));
                row.AddItem(new ConfigurationSetting("Enabled", "True"));
                configuration.Settings.Items.GetSetting("Ports").AddItem(row);
                var attached = new ManualResetEventSlim();
                IController found = null;

                var ethernet = new EthernetServerConfiguration(new IPlatformValidatorProvider[] { PropertiesManager });
                // Ethernet is turned off in the configuration this container is given.
                ethernet.Settings.Items.GetSetting("EthernetEnabled").Value = "False";
                using (var container = InstallPlugin(ethernet, configuration))
                {
                    var finder = container.Resolve<AggregateFinder>().Finders.OfType<SerialControllerFinder>().Single();
                    finder.ControllerAttached += (s, e) => { found = e.ControllerSource; attached.Set(); };
                    finder.Refresh();

                    Assert.True(attached.Wait(20000));
                    // The hardware id joins the DeviceApi protocol name, the word Serial and the
                    // port name.
                    Assert.Equal(ControllerProtocolNames.DeviceApi + ":Serial - " + line.PortName, found.HardwareId);
                    Assert.Equal("GenericController", found.ControllerComponentInfo.ComponentId);
                    Assert.Equal(2, ((IEvalSystemInfoProvider)found).SystemInfo.Components.Count());
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Factories;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Custom;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.VirtualSupport;
using DortaTor.Csa.Hardware.VirtualSupport.Protocol;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using Xunit;

using DortaTor.Csa.Tests;
using static Chips.Tests.ChipHost;

namespace Boards.Tests
{
    /// <summary>
    /// The main program's plug-in host for boards: the container as the core and evaluation installers set it
    /// up (BoardRepository over the component factory, chip extension point, register controllers and
    /// transactions), the plug-ins installed from their folders in bin/Plugins, and a board that BoardRepository
    /// builds placed on the controller of a 167 virtual board.
    /// </summary>
    internal sealed class BoardHost
    {
        private BoardHost(IWindsorContainer container)
        {
            this.Container = container;
        }

        public IWindsorContainer Container { get; }

        public BoardRepository Repository => (BoardRepository)this.Container.Resolve<IEvalComponentRepository>();

        /// <summary>
        /// The installed plug-in folders: bin/Plugins of the checkout.
        /// </summary>
        public static string PluginsFolder
        {
            get
            {
                var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(folder.FullName, "DortaTor.slnx")))
                {
                    folder = folder.Parent;
                }

                return Path.Combine(folder.FullName, "bin", "Plugins");
            }
        }

        /// <summary>
        /// Installs the plug-ins <paramref name="pluginIds"/> (chips first, as their dependencies).
        /// </summary>
        public static BoardHost Load(params string[] pluginIds) => Load(null, pluginIds);

        /// <summary>
        /// Installs the plug-ins on a container to which <paramref name="register"/> first adds what the test needs.
        /// </summary>
        public static BoardHost Load(Action<IWindsorContainer> register, params string[] pluginIds)
        {
            // BoardRepository reads the program's BoardRepository.xml from the program folder; under the
            // test host that folder is not the test's output folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BoardRepository.xml"), Path.Combine(ApplicationDataPathSettings.ExecutableFolderPath, "BoardRepository.xml"), true);
            var container = CreateContainer();
            register?.Invoke(container);
            new TransactionManager(new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser()), new NoPolling());
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            foreach (var id in pluginIds)
            {
                repository.LoadPlugin(new PluginFolderInfo(Path.Combine(PluginsFolder, id)));
            }

            return new BoardHost(container);
        }

        /// <summary>
        /// BoardRepository builds board <paramref name="componentId"/>; it is placed in a subsystem with the
        /// controller of a virtual board (or <paramref name="controller"/>), connected on its first target connector,
        /// so its chips and sequences reach that controller's handlers.
        /// </summary>
        public BoardBase Board(string componentId, IController controller = null)
        {
            var loader = this.Repository.GetComponent(componentId);
            Assert.IsNotType<UnknownBoard>(loader);
            var board = ((BoardLoader)loader).Load(new AccessProvider(AccessLevel.WriteRead));
            Assert.NotNull(board);
            var node = new ControllerNode(controller ?? VirtualController());
            var subsystem = new EvalSubsystem(new EventMediator());
            subsystem.AddComponent(node);
            subsystem.AddComponent(board);
            var target = board.Connectors.FirstOrDefault(c => c.Direction == ConnectorDirection.Target);
            if (target != null)
            {
                subsystem.CreateConnection(new SourceConnector(node, target.Info), target);
            }

            return board;
        }

        /// <summary>
        /// Runs a board sequence by its name, as the toolbar or a script does.
        /// </summary>
        public static DeviceSequenceTransaction Run(IDevice device, string sequenceName)
        {
            Assert.True(device.Sequences.TryGetSequence(sequenceName, out var sequence), sequenceName + " not found");
            TransactionManager.ExecuteTransaction(sequence);
            sequence.TryThrow();
            return sequence;
        }

        public static IWindsorContainer CreateContainer()
        {
            // The plug-in host, chip extension points, register controllers and transactions of the chip tests.
            var container = Chips.Tests.ChipHost.CreateContainer();

            // The component factory and board repository as the evaluation installer registers them.
            container.Register(Component.For<ITypeFactory<IEvalComponent>>().AsFactory(c => c.SelectedWith<TypedFactoryNamedComponentSelector>()));
            container.Register(Component.For<IEvalComponentFactory>().ImplementedBy<EvalComponentFactory>().LifestyleSingleton());
            container.Register(Component.For<ExtensionPoint, IEvalComponentRepository>().ImplementedBy<BoardRepository>().LifestyleSingleton());
            return container;
        }

        /// <summary>
        /// The controller's end of a board connector.
        /// </summary>
        private sealed class SourceConnector : IEvalConnector
        {
            public SourceConnector(IEvalComponent parent, IConnectorInfo info)
            {
                this.ParentComponent = parent;
                this.Info = info;
            }

            public ConnectorDirection Direction => ConnectorDirection.Source;

            public IConnectorInfo Info { get; }

            public string InstanceName => "J0";

            public IEvalComponent ParentComponent { get; }

            public IEvalConnector Clone() => this;

            public bool IsConnectable(IEvalConnector other) => other.Info.ConnectorTypeId == this.Info.ConnectorTypeId;
        }

        private sealed class ControllerNode : ObjectNode<IObjectNode, IObjectNode>, IControllerComponent
        {
            public ControllerNode(IController controller)
            {
                this.Controller = controller;
                this.AllowsRename = true;
                this.SetName("Controller");
            }

            public event EventHandler SystemInfoChanged;

            public IController Controller { get; }

            public IControllerAcquirer Acquirer => null;

            public IEnumerable<IEvalConnector> Connectors => Enumerable.Empty<IEvalConnector>();

            public IComponentInfo Info => null;

            public IEvalSystemInfo SystemInfo => this.Controller.SystemInfo;

            public void RefreshSystemInfo()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}

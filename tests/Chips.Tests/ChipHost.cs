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
using DortaTor.Csa;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Custom;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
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

namespace Chips.Tests
{
    /// <summary>
    /// The main program's plug-in host for one chip: the container as the core and evaluation installers set it
    /// up (no device blocks in place of the installer's diagram block factory, which is WPF), the chip installed from
    /// its folder in bin/Plugins, and the chip placed on the controller of a virtual board, whose
    /// VirtualRegisterController keeps the register values.
    /// </summary>
    internal sealed class ChipHost
    {
        private ChipHost(ChipBase chip)
        {
            this.Chip = chip;
        }

        public ChipBase Chip { get; }

        public StandardMemoryChip MemoryChip => (StandardMemoryChip)this.Chip;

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
        /// Installs plug-in <paramref name="pluginId"/> and creates its chip extension <paramref name="chipId"/>.
        /// </summary>
        public static ChipHost Load(string pluginId, string chipId) => Load(pluginId, chipId, (controller, chips) => new ControllerNode(controller));

        /// <summary>
        /// Installs the plug-in and places its chip below the component that <paramref name="parent"/> makes for the
        /// virtual controller (a chip that lives on a board of its own kind gets that board).
        /// </summary>
        public static ChipHost Load(string pluginId, string chipId, Func<IController, IChipFactory, IEvalComponent> parent)
        {
            var container = CreateContainer();
            new TransactionManager(new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser()), new NoPolling());
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            repository.LoadPlugin(new PluginFolderInfo(Path.Combine(PluginsFolder, pluginId)));
            var chip = container.Resolve<IChipFactory>().GetChip(pluginId + "." + chipId);
            Assert.NotNull(chip);
            // As a board does with its chips: access control, and the controller component in a subsystem,
            // whose event mediator the register map transactions use.
            chip.InitAccessControl(new AccessProvider(AccessLevel.WriteRead));
            var controller = parent(VirtualController(), container.Resolve<IChipFactory>());
            new EvalSubsystem(new EventMediator()).AddComponent(controller);
            chip.Parent = controller;
            return new ChipHost(chip);
        }

        public IDeviceParameter<T> Parameter<T>(string uniqueId) => (IDeviceParameter<T>)this.Chip.Parameters[uniqueId];

        public IRegister Register(string uniqueId) =>
            this.MemoryChip.MemoryMap.RegisterMaps.SelectMany(m => m.Registers).Single(r => r.UniqueId == uniqueId);

        private IRegisterMapController MapController(IRegister register) =>
            this.MemoryChip.MemoryMap.RegisterMaps.Single(m => m.Registers.Contains(register)).MapController;

        /// <summary>
        /// Writes a register to the device.
        /// </summary>
        public void Write(string registerId)
        {
            var register = this.Register(registerId);
            this.MapController(register).WriteRegister(register);
        }

        /// <summary>
        /// Reads a register from the device into the map and gives its value.
        /// </summary>
        public BigInteger Read(string registerId)
        {
            var register = this.Register(registerId);
            this.MapController(register).ReadRegister(register, true);
            return register.Data;
        }

        /// <summary>
        /// Runs a chip sequence by its name, as the toolbar or a script does.
        /// </summary>
        public DeviceSequenceTransaction Run(string sequenceName, Action<DeviceSequenceTransaction> configure = null)
        {
            Assert.True(this.Chip.Sequences.TryGetSequence(sequenceName, out var sequence), sequenceName + " not found");
            configure?.Invoke(sequence);
            TransactionManager.ExecuteTransaction(sequence);
            sequence.TryThrow();
            return sequence;
        }

        /// <summary>
        /// Further services that a test project's chips take from the program's container (e.g. the analyzer factory).
        /// </summary>
        public static Action<IWindsorContainer> Services { get; set; }

        internal static IWindsorContainer CreateContainer()
        {
            var container = new WindsorContainer();
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            container.Register(Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton());
            container.Register(Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>());
            container.Register(Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>());
            container.Register(Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>());
            container.Register(Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>());
            container.Register(Component.For<IDeviceBlockFactory>().ImplementedBy<NoDeviceBlocks>());
            container.Register(Component.For<ExtensionPoint, IChipFactory>().ImplementedBy<ChipExtensionPoint>());
            container.Register(Component.For<ExtensionPoint, IRegisterControllerFactory>().ImplementedBy<RegisterControllerExtensionPoint>());

            // The register controllers that chip XML names, under the names the evaluation installer gives them.
            container.Register(Component.For<IRegisterController>().ImplementedBy<RaldarenSpiRegisterController>().Named("RaldarenSpiRegisterController").LifestyleTransient());
            container.Register(Component.For<IRegisterController>().ImplementedBy<AdrfSpiRegisterController>().Named("AdrfSpiRegisterController").LifestyleTransient());
            container.Register(Component.For<IRegisterController, IExtendedRegisterController>().ImplementedBy<RaldarenSpiExtendedRegisterController>().Named("RaldarenSpiExtendedRegisterController").LifestyleTransient());

            // The register transactions and standard settings sequences that chip sequences and chip XML use.
            container.Register(
                Component.For<RawWriteRegisterTransaction>().LifestyleTransient(),
                Component.For<WriteRegisterTransaction>().LifestyleTransient(),
                Component.For<WriteBitfieldTransaction>().LifestyleTransient(),
                Component.For<WriteRegisterMapTransaction>().LifestyleTransient(),
                Component.For<RawReadRegisterTransaction>().LifestyleTransient(),
                Component.For<ReadRegisterTransaction>().LifestyleTransient(),
                Component.For<ReadBitfieldTransaction>().LifestyleTransient(),
                Component.For<DortaTor.Csa.UI.Transactions.PauseTransaction>().LifestyleTransient(),
                Component.For<RawReadRegisterMapTransaction>().LifestyleTransient(),
                Component.For<ReadRegisterMapTransaction>().LifestyleTransient(),
                Component.For<SelectPageTransaction>().LifestyleTransient(),
                Component.For<StandardDiffSettingsSequence>().Named(typeof(StandardDiffSettingsSequence).ComponentName()).LifestyleTransient(),
                Component.For<StandardReadSettingsSequence>().Named(typeof(StandardReadSettingsSequence).ComponentName()).LifestyleTransient(),
                Component.For<StandardApplySettingsSequence>().Named(typeof(StandardApplySettingsSequence).ComponentName()).LifestyleTransient());
            Services?.Invoke(container);
            return container;
        }

        /// <summary>
        /// The controller that 167's finder gives for an installed virtual board.
        /// </summary>
        internal static IController VirtualController()
        {
            var boards = new BoardList();
            boards.Boards.Add(new BoardInfo { ComponentId = "Board.Virtual", Name = "Board.Virtual", IsInstalled = true, VirtualSubsystem = "Board.Virtual" });
            var handlers = new NamedFactory();
            foreach (var type in new[] { typeof(GpioWriteHandler), typeof(GpioReadHandler), typeof(GpioDirectionHandler), typeof(FirmwareLoadHandler), typeof(FirmwareCheckHandler) })
            {
                handlers.Add("Hardware.VirtualSupport." + type.Name.Replace("Handler", string.Empty), type);
            }

            var finder = new AcquiringFinder(boards, new TransactionBroker(handlers, null, new TransactionPropertyParser()), new VirtualizerExtensionPoint(new NamedFactory()));
            finder.Refresh();
            return finder.Acquire(finder.ControllerList.Single().HardwareId);
        }

        internal sealed class NoDeviceBlocks : IDeviceBlockFactory
        {
            public IDeviceBlock CreateDeviceBlock(XElement deviceModelElement) => null;
        }

        /// <summary>
        /// Creates the virtual controller's handlers by the names the hardware installer registers them under.
        /// </summary>
        internal sealed class NamedFactory : IGenericFactory
        {
            private readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

            public void Add(string name, Type type) => this.types[name] = type;

            public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

            public TService GetById<TService>(string id) => (TService)Activator.CreateInstance(this.types[id]);

            public void Release<TService>(TService instance)
            {
            }
        }

        internal sealed class BoardList : IEvalComponentRepository
        {
            public List<BoardInfo> Boards { get; } = new List<BoardInfo>();

            public IEnumerable<IComponentInfo> ComponentInfoCollection => this.Boards;

            public IEvalComponentLoader GetComponent(string componentId) => new ControllerBoard(this.Boards.First(b => b.ComponentId == componentId));
        }

        /// <summary>
        /// The virtual board, as the repository hands it out.
        /// </summary>
        internal sealed class ControllerBoard : EvalComponentBase, IControllerComponent, IEvalComponentLoader
        {
            public ControllerBoard(IComponentInfo info)
                : base(info)
            {
                this.SetName(info.Name);
            }

            public event EventHandler SystemInfoChanged;

            public IController Controller => null;

            public IControllerAcquirer Acquirer => null;

            public IEvalSystemInfo SystemInfo => new SimpleEvalSystemInfo();

            public IEvalComponentLoader Clone() => this;

            public IEvalComponent Load() => this;

            public void RefreshSystemInfo() => this.SystemInfoChanged?.Invoke(this, EventArgs.Empty);

            protected override void InitializeParameters()
            {
            }

            protected override void GenerateWizards()
            {
            }
        }

        internal sealed class AcquiringFinder : VirtualFinder
        {
            public AcquiringFinder(IEvalComponentRepository repo, ITransactionBroker handlerBroker, VirtualizerExtensionPoint virtualizers)
                : base(repo, handlerBroker, virtualizers)
            {
            }

            public IController Acquire(string hardwareId) =>
                this.TryLookupController(hardwareId, out IController controller) ? controller : null;
        }

        internal sealed class ControllerNode : ObjectNode<IObjectNode, IObjectNode>, IControllerComponent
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

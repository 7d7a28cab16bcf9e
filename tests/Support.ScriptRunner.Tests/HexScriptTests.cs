/*
 * Two tests load the installed Support.ScriptRunner plug-in into a Windsor container and run ACE
 * Hex scripts against a chip that exists only in memory. Each builds the chip's register map from
 * ModuleXml, puts the chip on a RegisterBus whose dictionary plays the hardware, adds it under a
 * BoardNode in the object store and writes a script that names the chip by its object path. The
 * first test runs the script through a RunScriptTransaction and checks the bus and the node's log;
 * the second calls the node's script runner directly with a StringWriter and checks the reported
 * error, the untouched register and the Failed status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Attributes;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace Support.ScriptRunner.Tests
{
    /// <summary>
    /// The chip's register bus: stands in for the hardware behind the chip's register controller, which
    /// (as a virtual board's) needs no attached controller.
    /// </summary>
    [VirtualRegistersSupported]
    internal sealed class RegisterBus : IRegisterController
    {
        /// <summary>
        /// Register data keyed by address; tests seed it before a run and read it afterwards to see
        /// what the script wrote.
        /// </summary>
        public readonly Dictionary<int, BigInteger> Hardware = new Dictionary<int, BigInteger>();

        public event EventHandler AccessChanged;

        public DeviceControllerAccess Access => DeviceControllerAccess.ReadWrite;

        public IObjectNode Parent { get; set; }

        /// <summary>
        /// An address never seeded or written reads as zero.
        /// </summary>
        public BigInteger[] ReadRegisters(params IRegister[] registers) =>
            registers.Select(r => this.Hardware.TryGetValue(r.Address, out var v) ? v : BigInteger.Zero).ToArray();

        /// <summary>
        /// Stores each register's Data at its Address, so when an address repeats the last register
        /// wins.
        /// </summary>
        public void WriteRegisters(params IRegister[] registers)
        {
            foreach (var register in registers)
            {
                this.Hardware[register.Address] = register.Data;
            }
        }
    }

    /// <summary>
    /// A memory chip as a chip plug-in names it.
    /// </summary>
    internal sealed class TestChip : StandardMemoryChip
    {
        public TestChip(IRegisterController bus, IMemoryMap map)
            : base(bus, map) => this.SetName("TESTCHIP");
    }

    /// <summary>
    /// The board that holds the chip in the object store.
    /// </summary>
    internal sealed class BoardNode : ObjectNode<IObjectNode, IObjectNode>, IEvalComponent
    {
        public BoardNode() => this.SetName("Board");

        public void Add(IObjectNode chip) => this.AddChild(chip);

        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// No connectors and no component info: the board only serves as the chip's parent in the
        /// store.
        /// </summary>
        public IEnumerable<IEvalConnector> Connectors => Enumerable.Empty<IEvalConnector>();

        public IComponentInfo Info => null;

        public void Dispose()
        {
        }
    }

    public sealed class HexScriptTests : IDisposable
    {
        /// <summary>
        /// One 8-bit register MODE at address 0x11 with reset value 0, covered entirely by one
        /// 8-bit bit field at offset 0, in a register map based at 0x0.
        /// </summary>
        private const string ModuleXml = @"<?xml version=""1.0""?>
<Module>
  <Properties><Name>TESTCHIP</Name></Properties>
  <MemoryMap>
    <BitFields>
      <BitField><Name>MODE</Name><UID>mode</UID><SWName>mode</SWName><SWDescription>Mode</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Default</UIUIType><Width>8</Width></BitField>
    </BitFields>
    <RegisterMaps>
      <RegisterMap><Name>Main</Name><UID>rm-main</UID><SWName>main</SWName><Address>0x0</Address>
        <Registers>
          <Register><Name>MODE</Name><UID>moderegister</UID><SWName>moderegister</SWName><Address>0x11</Address><Width>8</Width><ResetValue>0</ResetValue>
            <BitFieldRefs><BitFieldRef><BF-UID>mode</BF-UID><BitOffset>0</BitOffset><RegOffset>0</RegOffset><SliceWidth>8</SliceWidth><UID>s1</UID></BitFieldRef></BitFieldRefs>
          </Register>
        </Registers>
      </RegisterMap>
    </RegisterMaps>
  </MemoryMap>
</Module>";

        /// <summary>
        /// Holds the module file and the script; deleted recursively after each test.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hexscript-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(this.folder, true);

        [Fact]
        public void HexScriptOfTheManagerWritesAndReadsAChipRegisterAndReportsABadLine()
        {
            // The container as the core and its scripting and evaluation installers set it up.
            var container = new WindsorContainer();
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            // Lets Castle fill collection dependencies with every registered component of that
            // type, or an empty collection.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            container.Register(
                Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton(),
                Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>(),
                Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>(),
                Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>(),
                Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>(),
                Component.For<ObjectStore>().LifestyleSingleton(),
                Component.For<ScriptingConfiguration>().LifestyleSingleton(),
                Component.For<ExtensionPoint, ScriptRunnerExtensionPoint>().LifestyleSingleton(),
                Component.For<IScriptManager, ScriptManager>().ImplementedBy<ScriptManager>().LifestyleSingleton(),
                Component.For<WriteRegisterTransaction>().LifestyleTransient(),
                Component.For<RawReadRegisterTransaction>().LifestyleTransient(),
                Component.For<RunScriptTransaction>().LifestyleTransient());
            // Not kept: the run below reaches the broker through static TransactionManager
            // members, so it must exist first.
            new TransactionManager(new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser()), new NoPolling());
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            var pluginFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "bin", "Plugins", "Support.ScriptRunner"));
            Assert.NotNull(repository.LoadPlugin(new PluginFolderInfo(pluginFolder)));
            // Registered after the plug-in loads and before the script manager is resolved.
            container.Register(Component.For<PluginRepository>().Instance(repository));

            // A chip's register map in the object store, on its register bus.
            var file = Path.Combine(this.folder, "testchip.xml");
            File.WriteAllText(file, ModuleXml);
            var map = new YodaMemoryMapFactory().CreateMemoryMap("Chip.Test", file, null);
            // Seeded with 0x3C (60) at 0x11, so a later 165 can only come from the script's write.
            var bus = new RegisterBus { Hardware = { [0x11] = 0x3C } };
            var chip = new TestChip(bus, map);
            // WriteRead access so the chip accepts both the write and the read.
            chip.InitAccessControl(new AccessProvider(AccessLevel.WriteRead));
            var board = new BoardNode();
            // The board joins the store first and the chip then goes under it; the path is taken
            // only after both, so it names the chip's place in the store.
            container.Resolve<ObjectStore>().AddAsChild(board);
            board.Add(chip);
            var path = chip.GetPath();

            var script = Path.Combine(this.folder, "setup.acehex");
            // Four lines: a '#' line, which leaves no log line since lines[0] is the write; a
            // write of hex A5 (165) to hex address 11 (17); a read of that address; and a line in
            // no command format.
            File.WriteAllText(script, "# mode\n" + path + " W 11 A5\n" + path + " R 11\nnot a command\n");
            var manager = container.Resolve<IScriptManager>();
            // Confirms the loaded plug-in supplied the ACE Hex script type before a script is
            // added with it.
            Assert.Contains("ACE Hex", manager.ListScriptTypeIds("ACE Hex"));
            var node = manager.AddScript(new Uri(script), "ACE Hex");
            var run = TransactionManager.TransactionBroker.Create<RunScriptTransaction>();
            run.Context = node;
            // The script runs inside the test process, where this chip and its bus live.
            run.InProcess = true;

            TransactionManager.ExecuteTransaction(run);
            run.TryThrow();

            // Empty log lines are dropped so the indexes below count only messages.
            var lines = node.LogObserver.GetLines(10).Where(l => l.Length > 0).ToList();
            Assert.Equal(new BigInteger(0xA5), bus.Hardware[0x11]);
            // Addresses and data are logged in decimal: 0x11 is 17 and 0xA5 is 165.
            Assert.Equal("Write 165 to address 17 successful!", lines[0]);
            Assert.Equal("Read from address 17 successful: 165", lines[1]);
            // Only the start of the error line is checked.
            Assert.StartsWith("ERROR: Command not a command is not in the ACE Hex format", lines[2]);
        }

        [Fact]
        public void HexScriptWritesNothingForADataFieldThatIsNotHexAndEndsFailed()
        {
            var container = new WindsorContainer();
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            // RunScriptTransaction is not registered here, as this test calls the script runner
            // directly instead of through a transaction.
            container.Register(
                Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton(),
                Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>(),
                Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>(),
                Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>(),
                Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>(),
                Component.For<ObjectStore>().LifestyleSingleton(),
                Component.For<ScriptingConfiguration>().LifestyleSingleton(),
                Component.For<ExtensionPoint, ScriptRunnerExtensionPoint>().LifestyleSingleton(),
                Component.For<IScriptManager, ScriptManager>().ImplementedBy<ScriptManager>().LifestyleSingleton(),
                Component.For<WriteRegisterTransaction>().LifestyleTransient(),
                Component.For<RawReadRegisterTransaction>().LifestyleTransient());
            new TransactionManager(new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser()), new NoPolling());
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            var pluginFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "bin", "Plugins", "Support.ScriptRunner"));
            Assert.NotNull(repository.LoadPlugin(new PluginFolderInfo(pluginFolder)));
            container.Register(Component.For<PluginRepository>().Instance(repository));

            var file = Path.Combine(this.folder, "testchip.xml");
            File.WriteAllText(file, ModuleXml);
            // Same seed as above: 0x3C (60) must survive the failed write.
            var bus = new RegisterBus { Hardware = { [0x11] = 0x3C } };
            var chip = new TestChip(bus, new YodaMemoryMapFactory().CreateMemoryMap("Chip.Test", file, null));
            chip.InitAccessControl(new AccessProvider(AccessLevel.WriteRead));
            var board = new BoardNode();
            container.Resolve<ObjectStore>().AddAsChild(board);
            board.Add(chip);

            // "A5" mistyped as "G5": the line is reported, the register keeps its value and the run ends Failed.
            var script = Path.Combine(this.folder, "typo.acehex");
            File.WriteAllText(script, chip.GetPath() + " W 11 G5\n");
            var node = container.Resolve<IScriptManager>().AddScript(new Uri(script), "ACE Hex");
            // Set on the node itself, as no RunScriptTransaction carries it in this test.
            node.InProcess = true;
            var output = new StringWriter();
            // Output goes to the StringWriter instead of the node's log.
            node.ScriptRunner.Execute(node, output);

            Assert.StartsWith("ERROR: Could not execute write command", output.ToString());
            // Still 0x3C: the bad data field led to no write at all.
            Assert.Equal(new BigInteger(0x3C), bus.Hardware[0x11]);
            Assert.Equal(ScriptRunnerStatus.Failed, node.ScriptRunner.Status);
        }
    }
}

/*
 * Loads a test chip the way the program loads a plugin. A package folder with a nuspec, an
 * extension manifest and a register map file is written to disk and read by a plugin repository
 * over a container set up like the application's. The chip is then taken from the chip factory by
 * package id and extension id. Register reads and writes go through the register map's controller
 * to an SPI controller whose handler is one of the two bus chips here; these keep their registers
 * in static dictionaries that the tests set and inspect. A GPIO port test checks pin directions
 * against the port's masks.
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
using Chips.Tests;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Chips.Tests
{
    /// <summary>
    /// A chip on an SPI bus that keeps the last words it is sent: 8-bit registers, a write word holds the address above the data, a read
    /// word has its top bit set above the address and answers with the register's byte.
    /// </summary>
    [ContextName(typeof(ISpiWriteReadHandler))]
    public sealed class SpiDevice : ProtocolHandler, ISpiWriteReadHandler
    {
        /// <summary>
        /// Registers keyed by address. The dictionary is static, so entries stay from one test to
        /// the next; tests store what they read before reading.
        /// </summary>
        public static readonly Dictionary<int, byte> Registers = new Dictionary<int, byte>();

        /// <summary>
        /// The bytes of the last transfer, kept so a test can check the exact frame that went on
        /// the bus.
        /// </summary>
        public static byte[] Written { get; private set; }

        /// <summary>
        /// The bytes answered by the last operation, exposed through ITransactionResult.
        /// </summary>
        private byte[] result;

        public int SerialClockHz { get; set; }
        public int CSDelayCycles { get; set; }
        public int CSIndex { get; set; }
        public int CSMode { get; set; }
        public bool CSActiveHigh { get; set; }
        public int Bus { get; set; }
        public bool Cpha { get; set; }
        public bool Cpol { get; set; }
        public int BitsPerTransfer { get; set; }
        public byte[] WriteBytes { get; set; }
        public int WriteWordCount { get; set; }
        public int ReadWordCount { get; set; }
        public bool MosiIdleHigh { get; set; }
        public bool ThreeWire { get; set; }
        public bool HalfDuplex { get; set; }
        public int BitsPerReadWord { get; set; }
        public int BitsPerWriteWord { get; set; }

        byte[] ITransactionResult<byte[]>.Result => this.result;

        protected override void OnLocked()
        {
        }

        protected override void OnUnlocking()
        {
        }

        protected override void CreateValidators()
        {
        }

        /// <summary>
        /// Each word is rebuilt little-endian from WriteBytes. ReadWordCount then decides, for the
        /// whole transfer, whether every word is a read command or a write.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            Written = this.WriteBytes;
            // Bytes per word round the bit count up: 16 bits give 2 bytes and 24 bits give 3.
            var wordBytes = (this.BitsPerWriteWord + 7) / 8;
            var answer = new List<byte>();
            for (var w = 0; w < this.WriteWordCount; w++)
            {
                var word = 0;
                for (var b = 0; b < wordBytes; b++)
                {
                    // Byte b of word w lands at bit 8b and up, so the bytes 0x0A, 0x10, 0x00
                    // combine to 0x100A.
                    word |= this.WriteBytes[w * wordBytes + b] << (8 * b);
                }

                // The word's top bit is the read flag; masking with readBit - 1 drops it and
                // leaves the address.
                var readBit = 1 << (this.BitsPerWriteWord - 1);
                if (this.ReadWordCount > 0)
                {
                    // An address that was never written reads as 0.
                    answer.Add(Registers.TryGetValue(word & (readBit - 1), out var value) ? value : (byte)0);
                }
                else
                {
                    // A write keeps the low byte as data under the address above it, so 0x100A
                    // stores 0x0A at register 0x10.
                    Registers[word >> 8] = (byte)word;
                }
            }

            // A read answers one byte per word; a write answers an empty array.
            this.result = answer.ToArray();
        }
    }

    /// <summary>
    /// A chip on an SPI bus with 16-bit registers: a read command (read bit 15 above the address)
    /// is answered with the register's value as a little-endian word.
    /// </summary>
    [ContextName(typeof(ISpiWriteReadHandler))]
    public sealed class WordSpiDevice : ProtocolHandler, ISpiWriteReadHandler
    {
        /// <summary>
        /// Static map of 16-bit registers by address; like SpiDevice's map, its entries carry over
        /// between tests.
        /// </summary>
        public static readonly Dictionary<int, ushort> Registers = new Dictionary<int, ushort>();

        private byte[] result;

        public int SerialClockHz { get; set; }
        public int CSDelayCycles { get; set; }
        public int CSIndex { get; set; }
        public int CSMode { get; set; }
        public bool CSActiveHigh { get; set; }
        public int Bus { get; set; }
        public bool Cpha { get; set; }
        public bool Cpol { get; set; }
        public int BitsPerTransfer { get; set; }
        public byte[] WriteBytes { get; set; }
        public int WriteWordCount { get; set; }
        public int ReadWordCount { get; set; }
        public bool MosiIdleHigh { get; set; }
        public bool ThreeWire { get; set; }
        public bool HalfDuplex { get; set; }
        public int BitsPerReadWord { get; set; }
        public int BitsPerWriteWord { get; set; }

        byte[] ITransactionResult<byte[]>.Result => this.result;

        protected override void OnLocked()
        {
        }

        protected override void OnUnlocking()
        {
        }

        protected override void CreateValidators()
        {
        }

        /// <summary>
        /// The first two bytes form a little-endian command, and 0x7FFF drops read bit 15, so the
        /// bytes 0x20, 0x80 read register 0x20. An address not in the dictionary throws
        /// KeyNotFoundException. The value goes back as the two bytes BitConverter gives for it.
        /// </summary>
        protected override void DoProtocolOperation() =>
            this.result = BitConverter.GetBytes(Registers[(this.WriteBytes[0] | this.WriteBytes[1] << 8) & 0x7FFF]);
    }

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own temp folder, which
    /// Dispose deletes with its contents.
    /// </summary>
    public class ChipTests : IDisposable
    {
        // Register CTRL at 0x10: bit 0 "enable", bits 3..1 "gain"; register LEVEL at 0x20 is 16 bits wide.
        private const string SpaceFile = @"<?xml version=""1.0""?>
<Module>
  <Properties><Name>TESTCHIP</Name></Properties>
  <MemoryMap>
    <BitFields>
      <BitField><Name>ENABLE</Name><UID>bf-enable</UID><SWName>enable</SWName><SWDescription>Enables the chip</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Bool</UIUIType><Width>1</Width></BitField>
      <BitField><Name>GAIN</Name><UID>bf-gain</UID><SWName>gain</SWName><SWDescription>Gain step</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Default</UIUIType><Width>3</Width></BitField>
      <BitField><Name>LEVEL</Name><UID>bf-level</UID><SWName>level</SWName><SWDescription>Output level</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Default</UIUIType><Width>16</Width></BitField>
    </BitFields>
    <RegisterMaps>
      <RegisterMap><Name>MAIN</Name><UID>rm-main</UID><SWName>main</SWName><Address>0x0</Address>
        <Registers>
          <Register><Name>CTRL</Name><UID>reg-ctrl</UID><SWName>ctrl</SWName><Address>0x10</Address><Width>8</Width><ResetValue>0x00</ResetValue>
            <BitFieldRefs>
              <BitFieldRef><BF-UID>bf-enable</BF-UID><BitOffset>0</BitOffset><RegOffset>0</RegOffset><SliceWidth>1</SliceWidth><UID>s1</UID></BitFieldRef>
              <BitFieldRef><BF-UID>bf-gain</BF-UID><BitOffset>0</BitOffset><RegOffset>1</RegOffset><SliceWidth>3</SliceWidth><UID>s2</UID></BitFieldRef>
            </BitFieldRefs>
          </Register>
          <Register><Name>LEVEL</Name><UID>reg-level</UID><SWName>level</SWName><Address>0x20</Address><Width>16</Width><ResetValue>0x0000</ResetValue>
            <BitFieldRefs>
              <BitFieldRef><BF-UID>bf-level</BF-UID><BitOffset>0</BitOffset><RegOffset>0</RegOffset><SliceWidth>16</SliceWidth><UID>s3</UID></BitFieldRef>
            </BitFieldRefs>
          </Register>
        </Registers>
      </RegisterMap>
    </RegisterMaps>
  </MemoryMap>
</Module>";

        // The chip's extension: a standard memory chip, its register map file and its SPI register controller.
        private const string Manifest = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Plugin xmlns=""DortaTor/Csa/Plugins/Extensions/Extensions.xsd"">
  <Extensions>
    <Extension Id=""TESTCHIP"" Service=""DortaTor.Csa.Evaluation.Chips.ChipBase, DortaTor.Csa.Evaluation.Chips"" Implementation=""DortaTor.Csa.Evaluation.Chips.Standard.StandardMemoryChip, DortaTor.Csa.Evaluation.Chips"">
      <Configuration>
        <Chip xmlns=""DortaTor/Csa/Evaluation/Chips/Standard/StandardMemoryChip.xsd"" SpaceFile=""testchip.space"">
          <Info ComponentId=""TESTCHIP""><Name>Test Chip</Name></Info>
          <RegisterController RegisterControllerId=""RaldarenSpiRegisterController"">
            <Setting Name=""RegisterWidth"" Value=""16"" />
            <Setting Name=""AddressWidth"" Value=""8"" />
          </RegisterController>
        </Chip>
      </Configuration>
    </Extension>
  </Extensions>
</Plugin>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "chiptests-" + Guid.NewGuid().ToString("N"));

        public ChipTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose() => Directory.Delete(this.folder, true);

        /// <summary>
        /// The container as the application core and its evaluation installer set it up, with no device blocks in place
        /// of the installer's diagram block factory (WPF).
        /// </summary>
        private static IWindsorContainer CreateContainer()
        {
            var container = new WindsorContainer();
            // Type factory, instance tracking and safe configurables are set up before any
            // component is registered.
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            // One singleton serves as both IXmlCache and PluginXmlCache, so the repository and
            // every other user share one cache.
            container.Register(Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton());
            container.Register(Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>());
            container.Register(Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>());
            // The composite loader is also the container's lazy component loader.
            container.Register(Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>());
            container.Register(Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>());
            container.Register(Component.For<IDeviceBlockFactory>().ImplementedBy<NoDeviceBlocks>());
            // The chip extension point is registered both as an extension point and as the chip
            // factory the tests resolve.
            container.Register(Component.For<ExtensionPoint, IChipFactory>().ImplementedBy<ChipExtensionPoint>());
            // The name is the manifest's RegisterControllerId, which the chip's RegisterController
            // element refers to.
            container.Register(Component.For<IRegisterController>().ImplementedBy<RaldarenSpiRegisterController>().Named("RaldarenSpiRegisterController"));
            container.Register(Component.For<ExtensionPoint, IRegisterControllerFactory>().ImplementedBy<RegisterControllerExtensionPoint>());
            return container;
        }

        private ChipBase LoadChip()
        {
            // The folder name joins the nuspec's id and version, Chip.Test and 1.0.0.
            var pluginFolder = Path.Combine(this.folder, "Chip.Test.1.0.0");
            Directory.CreateDirectory(pluginFolder);
            File.WriteAllText(Path.Combine(pluginFolder, "Chip.Test.nuspec"), @"<?xml version=""1.0""?>
<package xmlns=""http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd""><metadata><id>Chip.Test</id><version>1.0.0</version><authors>DortaTor</authors><description>Test chip</description></metadata></package>");
            File.WriteAllText(Path.Combine(pluginFolder, "Chip.Test.extensions.xml"), Manifest);
            File.WriteAllText(Path.Combine(pluginFolder, "testchip.space"), SpaceFile);

            var container = CreateContainer();
            // The manager is not kept; only what its constructor does with the broker matters
            // here.
            new TransactionManager(new TransactionBroker(container.Resolve<IGenericFactory>(), null, new TransactionPropertyParser()), new NoPolling());
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            repository.LoadPlugin(new PluginFolderInfo(pluginFolder));
            // The chip id is the package id followed by the manifest's extension id.
            return container.Resolve<IChipFactory>().GetChip("Chip.Test.TESTCHIP");
        }

        [Fact]
        public void ChipOfAPluginExtensionGetsItsRegisterMapAndSpiControllerAndIsDrivenThroughTheBus()
        {
            var chip = this.LoadChip();

            var memoryChip = Assert.IsType<StandardMemoryChip>(chip);
            Assert.Equal("Test Chip", chip.Name);
            // CTRL, at address 0x10, holds enable at bit 0 and gain at bits 3 to 1.
            var register = memoryChip.MemoryMap.RegisterMaps.Single().Registers.Single(r => r.Address == 0x10);

            // On a controller with an SPI handler, register access becomes SPI transfers.
            chip.Parent = new ControllerNode(new SpiController(typeof(SpiDevice)));
            ((IDeviceParameter<bool>)memoryChip.MemoryMap.Parameters["bf-enable"]).Data = true;
            ((IDeviceParameter<BigInteger>)memoryChip.MemoryMap.Parameters["bf-gain"]).Data = 5;
            var mapController = memoryChip.MemoryMap.RegisterMaps.Single().MapController;

            // Enable 1 and gain 5 give 1 | 5 << 1 = 0x0B.
            mapController.WriteRegister(register);
            Assert.Equal(0x0B, SpiDevice.Registers[0x10]);

            SpiDevice.Registers[0x10] = 0x0C;
            // Reading back 0x0C gives enable 0 and gain 0x0C >> 1 = 6.
            mapController.ReadRegister(register, false);
            Assert.False(((IDeviceParameter<bool>)memoryChip.MemoryMap.Parameters["bf-enable"]).Data);
            Assert.Equal(new BigInteger(6), ((IDeviceParameter<BigInteger>)memoryChip.MemoryMap.Parameters["bf-gain"]).Data);
        }

        [Fact]
        public void SpiControllerRefusesARegisterWiderThanItsDataWord()
        {
            var chip = (StandardMemoryChip)this.LoadChip();
            chip.Parent = new ControllerNode(new SpiController(typeof(SpiDevice)));
            var map = chip.MemoryMap.RegisterMaps.Single();
            var level = map.Registers.Single(r => r.Address == 0x20);

            // LEVEL is 16 bits wide, and the controller refuses to write it.
            var refused = Assert.Throws<DortaTor.Csa.Exceptions.Exception<RegisterOperationExceptionArgs>>(() => map.MapController.WriteRegister(level));

            Assert.Equal(RegisterOperationError.RegisterWidthNotSupported, refused.Args.Error);
            // Register 0x20 was never stored, so no write for it reached the bus.
            Assert.False(SpiDevice.Registers.ContainsKey(0x20));
        }

        [Fact]
        public void SpiControllerWritesTheSameSixteenBitAddressThatItReadsWith()
        {
            var chip = (StandardMemoryChip)this.LoadChip();
            chip.Parent = new ControllerNode(new SpiController(typeof(SpiDevice)));
            var map = chip.MemoryMap.RegisterMaps.Single();
            ((IDeviceParameter<BigInteger>)chip.MemoryMap.Parameters["bf-gain"]).Data = 5;

            // With gain 5 and enable at its default of 0, CTRL holds 0x0A.
            map.MapController.WriteRegister(map.Registers.Single(r => r.Address == 0x10));

            // Data byte, then the 16-bit address, as the chip XML's RegisterWidth 16 gives the read command.
            Assert.Equal(new byte[] { 0x0A, 0x10, 0x00 }, SpiDevice.Written);
        }

        [Fact]
        public void BlockReadOfASixteenBitRegisterGivesItsValue()
        {
            var level = ((StandardMemoryChip)this.LoadChip()).MemoryMap.RegisterMaps.Single().Registers.Single(r => r.Address == 0x20);
            // The extended controller is built with widths 16 and 16 and talks to WordSpiDevice,
            // not SpiDevice.
            var controller = new RaldarenSpiExtendedRegisterController(16, 16) { Parent = new ControllerNode(new SpiController(typeof(WordSpiDevice))) };
            WordSpiDevice.Registers[0x20] = 0x1234;

            // The device answers 0x34, 0x12, which the controller gives back as the single value
            // 0x1234.
            Assert.Equal(new BigInteger(0x1234), controller.ReadExtended(level).Single());
        }

        [Fact]
        public void UnknownChipIdGivesNoChip()
        {
            // No plugin is loaded into this container, so the id names no extension and the
            // factory returns null.
            Assert.Null(this.LoadChipFactory().GetChip("Chip.Test.MISSING"));
        }

        [Fact]
        public void APinDirectionSetOnItsOwnIsCheckedAgainstTheMaskBitOfThatPin()
        {
            // Pin IN (bit 0) is in the input mask, pin OUT (bit 1) in the output mask.
            var port = new GpioPort(new VirtualDevice(), 0, "Port", "port", 1, 2, "IN", "OUT");
            var input = (GpioParameter)port.PortParameters["in-direction-port"];
            var output = (GpioParameter)port.PortParameters["out-direction-port"];

            // OUT is bit 1, which is in the output mask 2, so the output direction can be set; IN
            // is only in the input mask 1, so the same request on it is refused.
            Assert.True(output.TrySetData(true, out _));
            Assert.False(input.TrySetData(true, out _));
            // Only the accepted pin changed Direction, setting bit 1, which gives 2.
            Assert.Equal(new BigInteger(2), port.Direction);
        }

        /// <summary>
        /// A bare container with no plugin loaded, used to ask for ids that no package provides.
        /// </summary>
        private IChipFactory LoadChipFactory()
        {
            var container = CreateContainer();
            return container.Resolve<IChipFactory>();
        }

        /// <summary>
        /// Returns no device block for any device model element.
        /// </summary>
        private sealed class NoDeviceBlocks : IDeviceBlockFactory
        {
            public IDeviceBlock CreateDeviceBlock(XElement deviceModelElement) => null;
        }

        /// <summary>
        /// Minimal controller component that lets a chip reach the given controller through its
        /// parent; SystemInfo comes from the controller, and the other members are empty or null.
        /// </summary>
        private sealed class ControllerNode : ObjectNode<IObjectNode, IObjectNode>, IControllerComponent
        {
            public ControllerNode(IController controller)
            {
                this.Controller = controller;
                this.SetName("Controller");
            }

            public event EventHandler SystemInfoChanged;

            public IController Controller { get; }

            public IControllerAcquirer Acquirer => null;

            public IEnumerable<IEvalConnector> Connectors => Enumerable.Empty<IEvalConnector>();

            public IComponentInfo Info => null;

            public IEvalSystemInfo SystemInfo => this.Controller.SystemInfo;

            /// <summary>
            /// There is nothing to refresh, since SystemInfo is read from the controller each time.
            /// </summary>
            public void RefreshSystemInfo()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}

/*
 * Tests the memory map view model and the register debugger against a two-register map read from
 * XML. xUnit makes a fresh class instance for each test. The constructor writes the module text to
 * its own temporary file and builds the map from it. It then opens access for writing and reading
 * and connects the RegisterBus. Only after that does it wrap the map in a ChipMemoryMap and build
 * the view model over the wrapper. The bus is the only hardware, so tests check what reached the
 * chip through its Writes log and seed reads through its Hardware dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda;
using DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Objects;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    /// <summary>
    /// The chip's register bus: stands in for the hardware behind a register controller.
    /// </summary>
    internal sealed class RegisterBus : IRegisterController
    {
        /// <summary>
        /// Register values by address as the bus holds them; tests may set entries directly to
        /// prepare a read, which leaves Writes untouched.
        /// </summary>
        public readonly Dictionary<int, BigInteger> Hardware = new Dictionary<int, BigInteger>();
        /// <summary>
        /// Every write in call order, one entry per register even when an address repeats, so a
        /// test can tell both that nothing was written and exactly what was.
        /// </summary>
        public readonly List<(int Address, BigInteger Data)> Writes = new List<(int, BigInteger)>();

        public event EventHandler AccessChanged;

        public DeviceControllerAccess Access => DeviceControllerAccess.ReadWrite;

        public IObjectNode Parent { get; set; }

        /// <summary>
        /// Returns one value per requested register in the same order, with zero for any address
        /// never written or seeded.
        /// </summary>
        public BigInteger[] ReadRegisters(params IRegister[] registers) => registers.Select(r => this.Hardware.TryGetValue(r.Address, out var v) ? v : BigInteger.Zero).ToArray();

        public void WriteRegisters(params IRegister[] registers)
        {
            foreach (var register in registers)
            {
                // Hardware is updated before logging; a second write to the same address replaces
                // the stored value but adds a second log entry.
                this.Hardware[register.Address] = register.Data;
                this.Writes.Add((register.Address, register.Data));
            }
        }
    }

    /// <summary>
    /// The memory map as a chip shows it: a node under the chip device, passing every call on to the map.
    /// </summary>
    internal sealed class ChipMemoryMap : ObjectNode<IObjectNode, IObjectNode>, IMemoryMap
    {
        /// <summary>
        /// The map every member forwards to; the wrapper adds only a name and a parent node.
        /// </summary>
        private readonly IMemoryMap map;

        /// <summary>
        /// Takes its name from the inner map and sets its parent through the IObjectNode interface,
        /// so the node sits under the chip passed in.
        /// </summary>
        public ChipMemoryMap(IMemoryMap map, IObjectNode chip)
        {
            this.map = map;
            this.SetName(map.Name);
            ((IObjectNode)this).Parent = chip;
        }

        public string UniqueId => this.map.UniqueId;

        public bool IsEmpty => this.map.IsEmpty;

        public bool HasGenericController => this.map.HasGenericController;

        public IEnumerable<IRegisterMap> RegisterMaps => this.map.RegisterMaps;

        public IEnumerable<IBitField> BitFields => this.map.BitFields;

        public IDeviceParameterCollection Parameters => this.map.Parameters;

        public IEnumerable<IFunctionalGroup> FunctionalGroups => this.map.FunctionalGroups;

        public IEnumerable<PageGroup> PageGroups => this.map.PageGroups;

        public IAccessProvider AccessControl => this.map.AccessControl;

        /// <summary>
        /// Initialization calls go straight to the inner map, so any state they set lives there and
        /// is seen through every forwarding property.
        /// </summary>
        public void InitAccessControl(IAccessProvider provider) => this.map.InitAccessControl(provider);

        public void InitializeRegisterController(IRegisterController registerController) => this.map.InitializeRegisterController(registerController);
    }

    /// <summary>
    /// A chip as the register debugger sees it: a node that holds a memory map.
    /// </summary>
    internal sealed class Chip : ObjectNode<IObjectNode, IObjectNode>, IMemoryMapDevice
    {
        /// <summary>
        /// The fixed name matches the Name property in the test's module XML.
        /// </summary>
        public Chip(IMemoryMap memoryMap)
        {
            this.SetName("TESTCHIP");
            this.MemoryMap = memoryMap;
        }

        public IMemoryMap MemoryMap { get; }

        public BitAccessMode GlobalBitAccessMode => BitAccessMode.ReadWrite;
    }

    /// <summary>
    /// Implements IDisposable so that xUnit calls Dispose after each test, which releases the view
    /// model and removes that test's temporary file.
    /// </summary>
    public class MemoryMapTests : IDisposable
    {
        // A chip's register map file: CONFIG at 0x10 holds ENABLE in bit 0 and GAIN in bits 6..4, MODE at 0x11 holds MODE.
        private const string ModuleXml = @"<?xml version=""1.0""?>
<Module>
  <Properties><Name>TESTCHIP</Name></Properties>
  <MemoryMap>
    <BitFields>
      <BitField><Name>ENABLE</Name><UID>enable</UID><SWName>enable</SWName><SWDescription>Enables the chip</SWDescription><Access>RW</Access><DefaultValue>1</DefaultValue><UIUIType>Bool</UIUIType><Width>1</Width></BitField>
      <BitField><Name>GAIN</Name><UID>gain</UID><SWName>gain</SWName><SWDescription>Gain step</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Default</UIUIType><Width>3</Width></BitField>
      <BitField><Name>MODE</Name><UID>mode</UID><SWName>mode</SWName><SWDescription>Mode</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Default</UIUIType><Width>8</Width></BitField>
    </BitFields>
    <RegisterMaps>
      <RegisterMap><Name>Main</Name><UID>rm-main</UID><SWName>main</SWName><Address>0x0</Address>
        <Registers>
          <Register><Name>CONFIG</Name><UID>config</UID><SWName>config</SWName><Address>0x10</Address><Width>8</Width><ResetValue>1</ResetValue>
            <BitFieldRefs>
              <BitFieldRef><BF-UID>enable</BF-UID><BitOffset>0</BitOffset><RegOffset>0</RegOffset><SliceWidth>1</SliceWidth><UID>s1</UID></BitFieldRef>
              <BitFieldRef><BF-UID>gain</BF-UID><BitOffset>0</BitOffset><RegOffset>4</RegOffset><SliceWidth>3</SliceWidth><UID>s2</UID></BitFieldRef>
            </BitFieldRefs>
          </Register>
          <Register><Name>MODE</Name><UID>moderegister</UID><SWName>moderegister</SWName><Address>0x11</Address><Width>8</Width><ResetValue>0</ResetValue>
            <BitFieldRefs><BitFieldRef><BF-UID>mode</BF-UID><BitOffset>0</BitOffset><RegOffset>0</RegOffset><SliceWidth>8</SliceWidth><UID>s3</UID></BitFieldRef></BitFieldRefs>
          </Register>
        </Registers>
      </RegisterMap>
    </RegisterMaps>
  </MemoryMap>
</Module>";

        /// <summary>
        /// A new GUID in "N" form gives each test instance its own file name of 32 hex digits in
        /// the temp folder.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
        private readonly RegisterBus bus = new RegisterBus();
        private readonly IMemoryMap map;
        private readonly MemoryMapViewModel viewModel;

        public MemoryMapTests()
        {
            // The manager itself is discarded; it is created only for what its construction sets
            // up before the memory map is built.
            new TransactionManager(new TransactionBroker(new TypeFactory(), null, new TransactionPropertyParser()), new NoPolling());
            File.WriteAllText(this.file, ModuleXml);
            // The factory reads the file written on the line above, so the write must come first.
            this.map = new YodaMemoryMapFactory().CreateMemoryMap("Chip.Test", this.file, null);
            ((IAccessControlledResource)this.map).InitAccessControl(new AccessProvider(AccessLevel.WriteRead));
            // The bus is attached to the inner map before wrapping; afterwards the field holds the
            // wrapper, which forwards to the same configured map.
            this.map.InitializeRegisterController(this.bus);
            this.map = new ChipMemoryMap(this.map, new Devices.VirtualDevice());
            // The view model is built over the wrapper, so it sees the map as a node under a
            // device.
            this.viewModel = new MemoryMapViewModel(this.map, new EventMediator());
        }

        /// <summary>
        /// The view model is disposed before its backing file is deleted.
        /// </summary>
        public void Dispose()
        {
            this.viewModel.Dispose();
            File.Delete(this.file);
        }

        [Fact]
        public void AValueEditedInTheMemoryMapIsAppliedToTheChip()
        {
            // The view model lists registers by their lower-case software name, so "config" finds
            // the CONFIG register at 0x10.
            var config = this.viewModel.VisibleRegisters.Single(r => r.Name == "config");

            // 0x5A is 0101 1010, so ENABLE in bit 0 is 0 and GAIN in bits 6..4 is 101, that is 5;
            // toggling bit 0 then sets ENABLE and gives 0x5B.
            config.Data = 0x5A;
            config.ToggleBit(0);

            // The edit stays at software level and marks the register dirty, and nothing is sent
            // to the bus yet.
            Assert.Equal(new BigInteger(0x5B), config.Element.GetData(DeviceDataLevel.Software));
            Assert.True(config.IsDirty);
            Assert.Empty(this.bus.Writes);

            // The apply command acts on the selected register, so the selection must come first;
            // it then sends one write of 0x5B to address 0x10.
            this.viewModel.SelectedRegister = config;
            this.viewModel.ApplySelectedRegister.Command.Execute(null);

            Assert.Equal((0x10, new BigInteger(0x5B)), this.bus.Writes.Single());
        }

        [Fact]
        public void SearchingABitFieldLeadsToItsRegister()
        {
            // The partial text "gai" matches only the GAIN bit field, which the search reports by
            // its software name.
            this.viewModel.SearchText = "gai";

            var result = this.viewModel.SearchResults.Single();
            Assert.Equal("gain", result.Name);

            // Choosing a search result selects the register that holds the field, here CONFIG.
            this.viewModel.SelectedSearchResult = result;

            Assert.Equal("config", this.viewModel.SelectedRegister.Name);
        }

        [Fact]
        public void TheRegisterDebuggerWritesAndReadsARegisterNamedByNameOrAddress()
        {
            // The debugger takes its registers from the Chip context, which exposes the wrapped
            // map.
            var debugger = new ViewModels.RegisterDebugViewModel { Context = new Chip(this.map) };

            // The register is named here by its Name from the file, and the write of 0x42 goes to
            // address 0x10.
            debugger.SelectedRegister = "CONFIG";
            debugger.WriteData = 0x42;
            debugger.WriteCommand.Execute(null);
            // Seeding the hardware directly leaves the write log with the single entry from the
            // debugger.
            this.bus.Hardware[0x11] = 0x07;
            // The same selection also accepts a hex address; 0x11 resolves to the MODE register,
            // whose read returns the seeded 7.
            debugger.SelectedRegister = "0x11";
            debugger.ReadCommand.Execute(null);

            Assert.Equal((0x10, new BigInteger(0x42)), this.bus.Writes.Single());
            Assert.Equal(new BigInteger(0x07), debugger.ReadData);
            // History names registers by software name, shows the address as four hex digits and
            // shows data without padding, so 7 appears as 0x7.
            Assert.Equal(new[] { "Write config 0x0010 0x42", "Read moderegister 0x0011 0x7" }, debugger.History.Select(h => $"{h.Action} {h.RegisterName} {h.AddressHex} {h.DataHex}"));

            // A text that names no register gives way to the last one that did.
            debugger.SelectedRegister = "nothing";
            debugger.OnLostFocs();
            Assert.Equal("0x11", debugger.SelectedRegister);
        }

        [Fact]
        public void UntickedRegisterMapsAreNotShown()
        {
            // Unticks the only register map in the file.
            this.viewModel.RegisterMaps.Single().IsSelected = false;

            // This call recomputes the visible list; with no ticked map the list is empty and the
            // selection is cleared.
            this.viewModel.RefreshVisibleRegisters();

            Assert.Empty(this.viewModel.VisibleRegisters);
            Assert.Null(this.viewModel.SelectedRegister);
        }
    }
}

/*
 * Loads a small chip description from XML into a memory map and checks how its bit fields,
 * registers, converters, register controller and functional-group copies behave. Each test writes
 * the module file into its own temporary folder, because xUnit creates a new instance per test and
 * the constructor and Dispose create and remove that folder. LoadMap is also used by
 * ParameterTests. FakeRegisterController acts as the hardware. A register write stores the
 * register's software-level value under its address, and a read returns what was stored there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Control;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda.Serialization;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Tests;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Evaluation.Tests
{
    /// <summary>
    /// A device seen through its registers: what is written is kept by address and read back.
    /// </summary>
    internal sealed class FakeRegisterController : IRegisterController
    {
        /// <summary>
        /// Values are keyed by register address. The dictionary is public so a test can seed what
        /// the next read returns, or check what a write sent.
        /// </summary>
        public readonly Dictionary<int, BigInteger> Device = new Dictionary<int, BigInteger>();

        public event EventHandler AccessChanged;

        public DeviceControllerAccess Access => DeviceControllerAccess.ReadWrite;

        public IObjectNode Parent { get; set; }

        /// <summary>
        /// Returns one value per register, in the order the registers were passed. An address that
        /// was never written reads as zero.
        /// </summary>
        public BigInteger[] ReadRegisters(params IRegister[] registers) =>
            registers.Select(r => this.Device.TryGetValue(r.Address, out var v) ? v : BigInteger.Zero).ToArray();

        public void WriteRegisters(params IRegister[] registers)
        {
            foreach (var register in registers)
            {
                // Stores the Software-level value, which is what the bit fields were set to on the
                // host side. A second write to the same address overwrites the first.
                this.Device[register.Address] = register.GetData(DeviceDataLevel.Software);
            }
        }
    }

    public class MemoryMapTests : IDisposable
    {
        // One register map at 0x0 with register CTRL at 0x10: bit 0 "enable" (bool), bits 3..1 "gain" (3 bits).
        internal const string ModuleXml = @"<?xml version=""1.0""?>
<Module>
  <Properties><Name>TESTCHIP</Name></Properties>
  <MemoryMap>
    <BitFields>
      <BitField><Name>ENABLE</Name><UID>bf-enable</UID><SWName>enable</SWName><SWDescription>Enables the chip</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Bool</UIUIType><Width>1</Width></BitField>
      <BitField><Name>GAIN</Name><UID>bf-gain</UID><SWName>gain</SWName><SWDescription>Gain step</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Default</UIUIType><Width>3</Width></BitField>
      {0}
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
        </Registers>
      </RegisterMap>
    </RegisterMaps>
  </MemoryMap>
</Module>";

        /// <summary>
        /// The GUID in "N" form is 32 hex digits with no hyphens, so each instance gets a folder no
        /// other test or run shares.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "evaltests-" + Guid.NewGuid().ToString("N"));

        public MemoryMapTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        /// <summary>
        /// The recursive delete also removes the testchip.xml written into the folder.
        /// </summary>
        public void Dispose() => Directory.Delete(this.folder, true);

        /// <summary>
        /// Every call writes to the same file name, so a second call in one folder replaces the
        /// first file. With the default empty argument, the BitFields element holds only ENABLE and
        /// GAIN.
        /// </summary>
        internal static IMemoryMap LoadMap(string folder, string extraBitField = "")
        {
            var path = Path.Combine(folder, "testchip.xml");
            File.WriteAllText(path, ModuleXml.Replace("{0}", extraBitField));
            return new YodaMemoryMapFactory().CreateMemoryMap("Chip.Test", path, null);
        }

        [Fact]
        public void YodaMapLoadsAndItsRegistersAreWrittenAndReadThroughTheController()
        {
            var map = LoadMap(this.folder);
            var register = map.RegisterMaps.Single().Registers.Single();
            var enable = (IDeviceParameter<bool>)map.Parameters["bf-enable"];
            var gain = (IDeviceParameter<BigInteger>)map.Parameters["bf-gain"];
            var controller = new FakeRegisterController();
            // The controller is attached before the map controller is taken, so the WriteRegister
            // and ReadRegister calls below go to the fake.
            map.InitializeRegisterController(controller);
            var mapController = map.RegisterMaps.Single().MapController;

            // Setting the bit fields sets the bits of the register they are sliced into.
            enable.Data = true;
            gain.Data = 5;
            Assert.Equal(0x10, register.Address);
            // Worked value: enable sets bit 0 to 1. Gain 5 is 101b, and its slice starts at
            // RegOffset 1, so it becomes 1010b. Together they give 1011b = 0x0B.
            Assert.Equal(new BigInteger(0x0B), register.GetData(DeviceDataLevel.Software));

            mapController.WriteRegister(register);
            // The value lands under key 0x10, the register's address, not under any bit-field
            // position.
            Assert.Equal(new BigInteger(0x0B), controller.Device[0x10]);

            // A read of the device value shows up in the bit fields.
            controller.Device[0x10] = 0x0C;
            // 0x0C is 1100b. Bit 0 is 0, so enable reads false. Bits 3..1 are 110b = 6, so gain
            // reads 6.
            mapController.ReadRegister(register, false);
            Assert.False(enable.Data);
            Assert.Equal(new BigInteger(6), gain.Data);
        }

        [Fact]
        public void BitFieldThatCannotBeBuiltIsLoggedAndTheRestOfTheMapLoads()
        {
            var path = Path.Combine(this.folder, "testchip.xml");
            // The extra bit field has no UID element, so it cannot be built. The file still holds
            // the valid ENABLE and GAIN.
            File.WriteAllText(path, ModuleXml.Replace("{0}", "<BitField><Name>BROKEN</Name><SWName>broken</SWName><SWDescription>No uid</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Bool</UIUIType><Width>1</Width></BitField>"));
            var logger = new YodaMemoryMapWarningLogger();

            var map = logger.CreateMemoryMap("Chip.Test", path, null);

            // Two bit fields remain, ENABLE and GAIN, so the broken field is dropped and its
            // problem is only recorded in ResultsFromValidation.
            Assert.Equal(2, map.BitFields.Count());
            Assert.Contains(logger.ResultsFromValidation, m => m.Contains("UID is missing"));
        }

        [Fact]
        public void MissingModuleFileGivesAnEmptyMap()
        {
            // The file does not exist, and the factory is expected to return an empty map rather
            // than throw.
            var map = new YodaMemoryMapFactory().CreateMemoryMap("Chip.Test", Path.Combine(this.folder, "none.xml"), null);

            Assert.True(map.IsEmpty);
        }

        [Fact]
        public void GetRegistersListsTheRegistersInAddressOrder()
        {
            var path = Path.Combine(this.folder, "testchip.xml");
            // The ID register at 0x2 is placed after CTRL at 0x10 in the file. Getting 0x2 first
            // in the result therefore shows sorting by address, not by file order.
            File.WriteAllText(path, ModuleXml.Replace("{0}", string.Empty).Replace("</Registers>", "<Register><Name>ID</Name><UID>reg-id</UID><SWName>id</SWName><Address>0x2</Address><Width>8</Width><ResetValue>0</ResetValue></Register></Registers>"));
            // The manager instance is not kept. The test builds it before the static
            // ExecuteTransaction call below. The type factory is given no types, so it can create
            // nothing by id.
            new TransactionManager(new TransactionBroker(new NamedTypeFactory(), null, new TransactionPropertyParser()), new NoPolling());
            var get = new GetRegistersTransaction { MemoryMap = new YodaMemoryMapFactory().CreateMemoryMap("Chip.Test", path, null) };

            TransactionManager.ExecuteTransaction(get);
            // Any error the transaction recorded is thrown here, so a failure surfaces before the
            // result is compared.
            get.TryThrow();

            // Only the first space-separated token of each result line, the address text, is
            // compared.
            Assert.Equal(new[] { "0x2", "0x10" }, get.Result.Select(line => line.Split(' ')[0]));
        }

        [Fact]
        public void RangeValueBelowIncrementStartStepsToTheNeighbouringBoundaries()
        {
            // Steps of 4 from 10: 7 lies between the boundaries 6 and 10.
            var converter = new BigIntegerRangeConverter(8, 0, 255, 4, 10, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);

            // From 7, ApplyIncrement goes up to the boundary 10 and ApplyDecrement goes down to 6.
            // They do not add or subtract 4, which would give 11 and 3.
            Assert.Equal(new BigInteger(10), converter.ApplyIncrement(7));
            Assert.Equal(new BigInteger(6), converter.ApplyDecrement(7));
        }

        [Fact]
        public void ByteRangeValueAbove127KeepsItsBits()
        {
            var converter = new ByteRangeConverter(0, 255, 1, 0, 0, 1, Prefixes.None, Units.None, RangeDataFormatType.StraightBinary);

            // 200 is above 127, the largest signed byte. A signed reading of the same bits would
            // give -56, but the converter keeps 200.
            Assert.Equal(new BigInteger(200), converter.ConvertToBigInteger(200));
        }

        [Fact]
        public void EnumValueWithTheTopBitOfA32BitFieldSetIsReportedInvalid()
        {
            var map = LoadMap(this.folder, "<BitField><Name>MODE</Name><UID>bf-mode</UID><SWName>mode</SWName><SWDescription>Mode</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Enum</UIUIType><Width>32</Width><EnumElements><EnumElement><Name>OFF</Name><Value>0</Value><SWName>off</SWName></EnumElement></EnumElements></BitField>");
            // The field's Validator is cast to IBitConverter, so one object serves as both
            // converter and validator.
            var converter = (IBitConverter)map.BitFields.Single(b => b.UniqueId == "bf-mode").Validator;

            // 0x80000000 has only bit 31 set and matches no element, since OFF = 0 is the only
            // one. The result must be an error.
            Assert.True(converter.Validate(0x80000000).IsError);
        }

        [Fact]
        public void SlicesOfAFreshlyLoadedMapAreInTheirDefaultState()
        {
            var map = LoadMap(this.folder);

            Assert.All(map.RegisterMaps.Single().Registers.Single().Slices, slice => Assert.Equal(BitElementState.Default, slice.State));
        }

        [Fact]
        public void SignedRangeFieldWithANegativeOffsetIsBuilt()
        {
            // A read-only 8-bit two's-complement range with a UI offset of -40. The test checks
            // only that the field is among the map's bit fields.
            var map = LoadMap(this.folder, "<BitField><Name>TEMP</Name><UID>bf-temp</UID><SWName>temp</SWName><SWDescription>Temperature</SWDescription><Access>R</Access><DefaultValue>0</DefaultValue><UIUIType>Range</UIUIType><UIDataFormat>TwosComplement</UIDataFormat><UIOffset>-40</UIOffset><UIScale>1</UIScale><Width>8</Width></BitField>");

            Assert.Contains(map.BitFields, b => b.UniqueId == "bf-temp");
        }

        [Fact]
        public void ResetValueWrittenInHexIsTheRegistersDefault()
        {
            var path = Path.Combine(this.folder, "testchip.xml");
            // The trailing "<" in the pattern limits the match to the register's reset value. 0x0B
            // is 11.
            File.WriteAllText(path, ModuleXml.Replace("{0}", string.Empty).Replace("<ResetValue>0x00<", "<ResetValue>0x0B<"));

            var map = new YodaMemoryMapFactory().CreateMemoryMap("Chip.Test", path, null);

            Assert.Equal(new BigInteger(0x0B), map.RegisterMaps.Single().Registers.Single().GetData(DeviceDataLevel.Default));
        }

        [Fact]
        public void ResetValueOfA48BitRegisterAbove32BitsIsTheRegistersDefault()
        {
            var path = Path.Combine(this.folder, "testchip.xml");
            // The pattern matches only the register's width and reset value, not the bit fields'
            // widths. 0x100000001 is 2^32 + 1 = 4294967297, which needs 33 bits, so the width is
            // raised to 48.
            File.WriteAllText(path, ModuleXml.Replace("{0}", string.Empty).Replace("<Width>8</Width><ResetValue>0x00<", "<Width>48</Width><ResetValue>0x100000001<"));

            var map = new YodaMemoryMapFactory().CreateMemoryMap("Chip.Test", path, null);

            Assert.Equal(BigInteger.Parse("4294967297"), map.RegisterMaps.Single().Registers.Single().GetData(DeviceDataLevel.Default));
        }

        [Fact]
        public void ACopiedFunctionalGroupGivesItsReferencesTheUidsPassedForThem()
        {
            var group = new ModuleFunctionalGroup
            {
                UID = "fg-main",
                FG_RegisterRef = new[] { new ModuleFunctionalGroupFG_RegisterRef { RGUID = "reg-ctrl", UID = "r1" } },
                FG_FieldRef = new[] { new ModuleFunctionalGroupFG_FieldRef { BFUID = "bf-gain", UID = "f1" } },
                FG_GroupRef = new[] { new ModuleFunctionalGroupFG_GroupRef { FGUID = "fg-sub", UID = "g1" } },
            };

            // DeepCopy takes the new group UID plus one array of new UIDs for each kind of
            // reference, in the order registers, fields, groups.
            var copy = group.DeepCopy("fg-copy", new[] { "r2" }, new[] { "f2" }, new[] { "g2" });

            Assert.Equal(new[] { "r2", "f2", "g2" }, new[] { copy.FG_RegisterRef[0].UID, copy.FG_FieldRef[0].UID, copy.FG_GroupRef[0].UID });
            // The original keeps r1, f1 and g1, so the copy's reference objects are separate from
            // the original's.
            Assert.Equal(new[] { "r1", "f1", "g1" }, new[] { group.FG_RegisterRef[0].UID, group.FG_FieldRef[0].UID, group.FG_GroupRef[0].UID });
        }
    }
}

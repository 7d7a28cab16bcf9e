/*
 * Supplies the test doubles the transaction tests share and checks register and bitfield
 * transactions on a two-register chip map. CONFIG at 0x10 (reset 0x01) carries ENABLE in bit 0 and
 * GAIN in bits 6..4, and MODE at 0x11 is one 8-bit field. RegisterBus plays the chip: writes land
 * in its Hardware table and its ordered Writes list, and reads come from Reading or Hardware.
 * TypeFactory lets the TransactionBroker build transactions by reflection. Each test builds the
 * map from a temporary XML file, grants write-read access, attaches the bus and runs transactions
 * through the static TransactionManager. It then checks the bus, the register data levels or the
 * transaction's ErrorCause.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Control.Tests
{
    /// <summary>
    /// The chip's register bus: stands in for the hardware behind a register controller.
    /// </summary>
    internal sealed class RegisterBus : IRegisterController
    {
        /// <summary>
        /// Chip-side value per register address; writes store here, and reads fall back to it, with
        /// zero for an address never set.
        /// </summary>
        public readonly Dictionary<int, BigInteger> Hardware = new Dictionary<int, BigInteger>();
        /// <summary>
        /// Every register write in call order, holding the address and the register's Data at that
        /// moment; tests assert on it as the exact traffic sent to the chip.
        /// </summary>
        public readonly List<(int Address, BigInteger Data)> Writes = new List<(int, BigInteger)>();

        public event EventHandler AccessChanged;

        /// <summary>
        /// Always reports read-write access.
        /// </summary>
        public DeviceControllerAccess Access => DeviceControllerAccess.ReadWrite;

        public IObjectNode Parent { get; set; }

        /// <summary>
        /// Gets or sets what a register reads, when it is not a plain hardware value (a paged one).
        /// </summary>
        public Func<int, BigInteger> Reading { get; set; }

        /// <summary>
        /// Reading returns a BigInteger, never null, so the ?? fallback applies only when no
        /// Reading function is set. Once set, it answers every address.
        /// </summary>
        public BigInteger[] ReadRegisters(params IRegister[] registers)
            => registers.Select(r => this.Reading?.Invoke(r.Address) ?? (this.Hardware.TryGetValue(r.Address, out var v) ? v : BigInteger.Zero)).ToArray();

        /// <summary>
        /// Copies each register's current Data into Hardware and the Writes log, in the order
        /// passed. A later read of that address then returns the written value unless Reading
        /// overrides it.
        /// </summary>
        public void WriteRegisters(params IRegister[] registers)
        {
            foreach (var register in registers)
            {
                this.Hardware[register.Address] = register.Data;
                this.Writes.Add((register.Address, register.Data));
            }
        }
    }

    /// <summary>
    /// Creates transactions by type, as the program's container does for the ones its installer registers, handing
    /// the host's dialog services to the constructor that takes the most of them.
    /// </summary>
    internal sealed class TypeFactory : IGenericFactory
    {
        /// <summary>
        /// Picks the public constructor with the most parameters, taking the first on a tie, and
        /// passes a new NoDialogs for every parameter whatever its declared type. A parameterless
        /// constructor gets an empty argument list, and a type with no public constructor makes
        /// First throw InvalidOperationException.
        /// </summary>
        public TService Create<TService>()
        {
            var constructor = typeof(TService).GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return (TService)constructor.Invoke(constructor.GetParameters().Select(p => (object)new NoDialogs()).ToArray());
        }

        /// <summary>
        /// Lookup by id is not supported here.
        /// </summary>
        public TService GetById<TService>(string id) => throw new NotSupportedException();

        /// <summary>
        /// Nothing is held, so releasing does nothing.
        /// </summary>
        public void Release<TService>(TService instance)
        {
        }
    }

    public class RegisterTransactionTests : IDisposable
    {
        // A chip's register map file: register CONFIG at 0x10 (reset 0x01) holds ENABLE in bit 0 and GAIN in bits 6..4,
        // register MODE at 0x11 holds MODE.
        private const string ModuleXml = @"<?xml version=""1.0""?>
<Module>
  <Properties><Name>TESTCHIP</Name></Properties>
  <MemoryMap>
    <BitFields>
      <BitField><Name>ENABLE</Name><UID>enable</UID><SWName>enable</SWName><SWDescription>Enables the chip</SWDescription><Access>RW</Access><DefaultValue>1</DefaultValue><UIUIType>Bool</UIUIType><Width>1</Width></BitField>
      <BitField><Name>GAIN</Name><UID>gain</UID><SWName>gain</SWName><SWDescription>Gain step</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Default</UIUIType><Width>3</Width></BitField>
      <BitField><Name>MODE</Name><UID>mode</UID><SWName>Mode</SWName><SWDescription>Mode</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Default</UIUIType><Width>8</Width></BitField>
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
        /// A unique temporary path for each test instance, removed by Dispose.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
        private readonly TransactionBroker broker;
        private readonly RegisterBus bus = new RegisterBus();
        private readonly IMemoryMap map;
        /// <summary>
        /// CONFIG, looked up once by address for the data-level checks.
        /// </summary>
        private readonly IRegister config;

        public RegisterTransactionTests()
        {
            this.broker = new TransactionBroker(new TypeFactory(), null, new TransactionPropertyParser());
            new TransactionManager(this.broker, new NoPolling());

            // As a chip does: the map from its file, the chip's access control, the chip's register controller.
            File.WriteAllText(this.file, ModuleXml);
            this.map = new YodaMemoryMapFactory().CreateMemoryMap("Chip.Test", this.file, null);
            this.config = this.map.RegisterMaps.Single().Registers.Single(r => r.Address == 0x10);
            ((IAccessControlledResource)this.map).InitAccessControl(new AccessProvider(AccessLevel.WriteRead));
            this.map.InitializeRegisterController(this.bus);
        }

        public void Dispose() => File.Delete(this.file);

        [Fact]
        public void WriteRegisterWithScriptArgumentsWritesTheValueToTheChip()
        {
            var write = this.broker.Create<WriteRegisterTransaction>();
            write.MemoryMap = this.map;
            // The script text gives address and then data, in hex: register 0x10 gets 0x5A.
            write.SetScriptableProperties("0x10, 0x5A");

            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            Assert.Equal((0x10, new BigInteger(0x5A)), this.bus.Writes.Single());
            // The written value is also CONFIG's Device-level data afterwards.
            Assert.Equal(new BigInteger(0x5A), this.config.GetData(DeviceDataLevel.Device));
        }

        [Fact]
        public void WriteToAnAddressWithoutRegisterFailsWithRegisterNotFound()
        {
            var write = this.broker.Create<WriteRegisterTransaction>();
            write.MemoryMap = this.map;
            // 0x20 has no register in the map; 0x10 and 0x11 are its only ones.
            write.Address = 0x20;
            write.Data = 1;

            // ExecuteTransaction does not throw here; the failure is kept in ErrorCause.
            TransactionManager.ExecuteTransaction(write);

            var error = Assert.IsType<Exception<RegisterOperationExceptionArgs>>(write.ErrorCause);
            Assert.Equal(RegisterOperationError.RegisterAddressNotFound, error.Args.Error);
            Assert.Empty(this.bus.Writes);
        }

        [Fact]
        public void WriteOfARegisterOfAnotherMemoryMapFailsWithRegisterNotFound()
        {
            // A second map from the same file has its own CONFIG at 0x10, with an equal address
            // but a distinct register object.
            var otherMap = new YodaMemoryMapFactory().CreateMemoryMap("Chip.Other", this.file, null);
            var write = this.broker.Create<WriteRegisterTransaction>();
            write.MemoryMap = this.map;
            write.RegisterToWrite = otherMap.RegisterMaps.Single().Registers.Single(r => r.Address == 0x10);

            TransactionManager.ExecuteTransaction(write);

            var error = Assert.IsType<Exception<RegisterOperationExceptionArgs>>(write.ErrorCause);
            // Refused as not found although 0x10 exists in this map: the register has to belong to
            // the transaction's map, and a matching address is not enough.
            Assert.Equal(RegisterOperationError.RegisterAddressNotFound, error.Args.Error);
            Assert.Empty(this.bus.Writes);
        }

        [Fact]
        public void RawReadTakesTheChipValueAsDeviceDataOnlyAndReadAlsoIntoSoftware()
        {
            // The chip reads 0x3C while CONFIG's software copy is still the reset value 0x01.
            this.bus.Hardware[0x10] = 0x3C;

            var raw = this.broker.Create<RawReadRegisterTransaction>();
            raw.MemoryMap = this.map;
            raw.Address = 0x10;
            TransactionManager.ExecuteTransaction(raw);
            raw.TryThrow();

            Assert.Equal(new BigInteger(0x3C), raw.Result);
            // The result item shows the value as four lowercase hex digits.
            Assert.Equal("003c", ((SingleValueResultItem)raw.GetResult()).Value);
            // A raw read leaves the software data at reset 0x01.
            Assert.Equal(new BigInteger(0x01), this.config.GetData(DeviceDataLevel.Software));

            var read = this.broker.Create<ReadRegisterTransaction>();
            read.MemoryMap = this.map;
            read.RegisterToRead = this.config;
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();

            // The ordinary read copies the chip value into the software data too.
            Assert.Equal(new BigInteger(0x3C), this.config.GetData(DeviceDataLevel.Software));
        }

        [Fact]
        public void WriteBitfieldSetsItsBitsAndWritesTheirRegister()
        {
            var write = this.broker.Create<WriteBitfieldTransaction>();
            write.MemoryMap = this.map;
            write.BitfieldName = "gain";
            write.Data = 5;

            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            // 5 << 4 | the register's default bit 0.
            Assert.Equal((0x10, new BigInteger(0x51)), this.bus.Writes.Single());
        }

        [Fact]
        public void WriteBitfieldGivenByReferenceWritesIt()
        {
            var write = this.broker.Create<WriteBitfieldTransaction>();
            write.MemoryMap = this.map;
            // As the register view does: the bitfield itself, whose name (Mode) is not its id (mode).
            write.BitfieldToWrite = this.map.BitFields.Single(b => b.UniqueId == "mode");
            write.Data = 0x2A;

            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            // MODE fills all 8 bits of register 0x11, so the register gets 0x2A unchanged.
            Assert.Equal((0x11, new BigInteger(0x2A)), this.bus.Writes.Single());
        }

        [Fact]
        public void ReadBitfieldAnswersTheBitsReadFromTheChip()
        {
            // 0x31 has bits 6..4 = 011, GAIN 3, with ENABLE's bit 0 also set; the read answers
            // only GAIN's bits, shifted down.
            this.bus.Hardware[0x10] = 0x31;
            var read = this.broker.Create<ReadBitfieldTransaction>();
            read.MemoryMap = this.map;
            read.BitfieldName = "gain";

            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();

            Assert.Equal(new BigInteger(3), read.Result);
        }

        [Fact]
        public void WriteRegisterMapWritesTheRegistersChangedInSoftwareOrAllWhenForced()
        {
            ((IDeviceParameter<BigInteger>)this.map.Parameters["gain"]).Data = 5;
            // GAIN was changed only in software, through the parameter named by its UID; nothing
            // has reached the bus yet.
            var apply = this.broker.Create<WriteRegisterMapTransaction>();
            apply.Context = new EvalSubsystem(new EventMediator());
            apply.MemoryMap = this.map;

            TransactionManager.ExecuteTransaction(apply);
            apply.TryThrow();
            // Without force, only CONFIG, whose software data changed, is written: 5 << 4 | 1 =
            // 0x51.
            Assert.Equal((0x10, new BigInteger(0x51)), this.bus.Writes.Single());

            this.bus.Writes.Clear();
            apply.ForceWrite = true;
            TransactionManager.ExecuteTransaction(apply);
            apply.TryThrow();
            // ForceWrite writes every register, in address order, even though neither changed
            // since the last apply.
            Assert.Equal(new[] { 0x10, 0x11 }, this.bus.Writes.Select(w => w.Address));

            // Only the user's own changes: a software set of GAIN, not a register read back differently.
            this.bus.Writes.Clear();
            ((IDeviceParameter<BigInteger>)this.map.Parameters["gain"]).Data = 6;
            // The same transaction object keeps its flags between runs, so ForceWrite is reset
            // first for this run to show UserChangesOnly alone.
            apply.ForceWrite = false;
            apply.UserChangesOnly = true;
            TransactionManager.ExecuteTransaction(apply);
            apply.TryThrow();
            // 6 << 4 | 1 = 0x61, and MODE is not written.
            Assert.Equal((0x10, new BigInteger(0x61)), this.bus.Writes.Single());
        }

        [Fact]
        public void WriteBitfieldOfUnknownNameFails()
        {
            var write = this.broker.Create<WriteBitfieldTransaction>();
            write.MemoryMap = this.map;
            write.BitfieldName = "nope";

            TransactionManager.ExecuteTransaction(write);

            // An unknown name fails with ArgumentException before anything is written.
            Assert.IsType<ArgumentException>(write.ErrorCause);
            Assert.Empty(this.bus.Writes);
        }
    }
}

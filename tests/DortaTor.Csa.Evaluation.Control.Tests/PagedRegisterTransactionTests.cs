/*
 * Runs page-aware transactions against a chip map whose PAGE register at 0x00 holds a PAGE_SEL
 * field that picks which of two pages owns the GAIN bits 6..4 of CONFIG at 0x10. The pages are A
 * (selector value 1, page index 0) and B (value 2, index 1). The constructor writes the map XML
 * and its page selector XML into a fresh temporary folder, loads the map, grants write-read access
 * and attaches a RegisterBus. That bus keeps every register write in order and answers reads from
 * its Hardware table or its Reading function. Each test runs transactions through the static
 * TransactionManager and checks the bus writes, the active page index and each page's software
 * data.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Events;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.MemoryMap.Yoda;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Control.Tests
{
    public class PagedRegisterTransactionTests : IDisposable
    {
        // PAGE (0x00) selects the channel page of CONFIG (0x10): PAGE_SEL 1 is channel A, 2 is channel B.
        private const string ModuleXml = @"<?xml version=""1.0""?>
<Module>
  <Properties><Name>PAGEDCHIP</Name></Properties>
  <PageMasks>
    <PageMask><Name>CHANNEL</Name><UID>pm-channel</UID><SWName>channel</SWName></PageMask>
  </PageMasks>
  <MemoryMap>
    <BitFields>
      <BitField><Name>PAGE_SEL</Name><UID>page_sel</UID><SWName>page_sel</SWName><SWDescription>Channel page</SWDescription><Access>RW</Access><DefaultValue>1</DefaultValue><UIUIType>Default</UIUIType><Width>2</Width></BitField>
      <BitField><Name>GAIN</Name><UID>gain</UID><SWName>gain</SWName><SWDescription>Channel gain</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Default</UIUIType><Width>3</Width><PageMask>pm-channel</PageMask></BitField>
    </BitFields>
    <RegisterMaps>
      <RegisterMap><Name>Main</Name><UID>rm-main</UID><SWName>main</SWName><Address>0x0</Address>
        <Registers>
          <Register><Name>PAGE</Name><UID>page</UID><SWName>page</SWName><Address>0x00</Address><Width>8</Width><ResetValue>1</ResetValue>
            <BitFieldRefs><BitFieldRef><BF-UID>page_sel</BF-UID><BitOffset>0</BitOffset><RegOffset>0</RegOffset><SliceWidth>2</SliceWidth><UID>s1</UID></BitFieldRef></BitFieldRefs>
          </Register>
          <Register><Name>CONFIG</Name><UID>config</UID><SWName>config</SWName><Address>0x10</Address><Width>8</Width><ResetValue>0</ResetValue>
            <BitFieldRefs><BitFieldRef><BF-UID>gain</BF-UID><BitOffset>0</BitOffset><RegOffset>4</RegOffset><SliceWidth>3</SliceWidth><UID>s2</UID></BitFieldRef></BitFieldRefs>
          </Register>
        </Registers>
      </RegisterMap>
    </RegisterMaps>
  </MemoryMap>
</Module>";

        /// <summary>
        /// Names the page group channel and drives it through the bitfield page_sel. The Page order
        /// gives the indexes the tests use: index 0 (A) writes 1 to PAGE_SEL and index 1 (B) writes
        /// 2, as the write sequences below show.
        /// </summary>
        private const string PageXml = @"<?xml version=""1.0""?>
<PageSelectors xmlns=""DortaTor/Csa/Evaluation/MemoryMap/Yoda/Serialization/PageSelectors.xsd"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <PageSelectorFactories>
    <PageSelectorFactory xsi:type=""ExclusivePageSelectorFactory"" Name=""channel"" BitFieldId=""page_sel"">
      <Pages><Page Name=""A"" Value=""1"" /><Page Name=""B"" Value=""2"" /></Pages>
    </PageSelectorFactory>
  </PageSelectorFactories>
</PageSelectors>";

        /// <summary>
        /// A folder unique to each test instance, so one run's files never clash with another's;
        /// Dispose deletes it with its contents.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly TransactionBroker broker;
        private readonly RegisterBus bus = new RegisterBus();
        private readonly IMemoryMap map;

        public PagedRegisterTransactionTests()
        {
            this.broker = new TransactionBroker(new TypeFactory(), null, new TransactionPropertyParser());
            // The manager is not kept; the tests go on only through TransactionManager's static
            // members.
            new TransactionManager(this.broker, new NoPolling());

            // The chip's map file and, beside it, its page selector file.
            Directory.CreateDirectory(this.folder);
            File.WriteAllText(Path.Combine(this.folder, "pagedchip.xml"), ModuleXml);
            File.WriteAllText(Path.Combine(this.folder, "pagedchip.pag.xml"), PageXml);
            // Only the map file's path is passed here, yet the tests find exactly one page group
            // on the map afterwards.
            this.map = new YodaMemoryMapFactory().CreateMemoryMap("Chip.Test", Path.Combine(this.folder, "pagedchip.xml"), null);
            ((IAccessControlledResource)this.map).InitAccessControl(new AccessProvider(AccessLevel.WriteRead));
            // The map's register traffic in these tests reaches this bus, which starts with an
            // empty Hardware table and no recorded writes.
            this.map.InitializeRegisterController(this.bus);
        }

        public void Dispose() => Directory.Delete(this.folder, true);

        [Fact]
        public void SelectPageWritesThePageSelectorRegister()
        {
            var select = this.broker.Create<SelectPageTransaction>();
            select.MemoryMap = this.map;
            select.PageGroupName = "channel";
            select.PageIndex = 1;

            TransactionManager.ExecuteTransaction(select);
            select.TryThrow();

            Assert.Equal(1, this.map.PageGroups.Single().ActivePageIndex);
            // Selecting a page writes only the PAGE register, with the selector value 2 rather
            // than the index 1.
            Assert.Equal((0x00, new BigInteger(2)), this.bus.Writes.Single());
        }

        [Fact]
        public void WriteBitfieldOnAnotherPageSelectsItWritesAndSelectsTheActivePageAgain()
        {
            var write = this.broker.Create<WriteBitfieldTransaction>();
            write.MemoryMap = this.map;
            write.BitfieldName = "gain";
            write.PageIndex = 1;
            write.Data = 5;

            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            // Expected order: 2 to PAGE to select B, then CONFIG with 5 << 4 = 0x50 (CONFIG resets
            // to 0, so no other bits are set), then 1 to PAGE to select A again. The active index
            // never leaves 0.
            Assert.Equal(new[] { (0x00, new BigInteger(2)), (0x10, new BigInteger(0x50)), (0x00, new BigInteger(1)) }, this.bus.Writes);
            Assert.Equal(0, this.map.PageGroups.Single().ActivePageIndex);
        }

        [Fact]
        public void WriteBitfieldWithoutPageWritesThePageActiveAtEachRun()
        {
            var write = this.broker.Create<WriteBitfieldTransaction>();
            write.MemoryMap = this.map;
            write.BitfieldName = "gain";
            // No PageIndex is set, so the page is taken when the transaction runs; this first run
            // has page index 0 active.
            write.Data = 5;
            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            var select = this.broker.Create<SelectPageTransaction>();
            select.MemoryMap = this.map;
            select.PageGroupName = "channel";
            select.PageIndex = 1;
            TransactionManager.ExecuteTransaction(select);
            select.TryThrow();
            // The same transaction object runs again after page B became active, with new data and
            // still no page set.
            write.Data = 6;
            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            var gain = (IPagedBitField)this.map.BitFields.Single(b => b.UniqueId == "gain");
            Assert.Equal(new BigInteger(5), gain.GetData(0, DeviceDataLevel.Software));
            // 5 stayed on page 0 and 6 went to page 1, so each run resolved the page active at
            // that moment, not the one from its first run.
            Assert.Equal(new BigInteger(6), gain.GetData(1, DeviceDataLevel.Software));
        }

        [Fact]
        public void ReadRegisterMapReadsEveryPageAndSelectsTheActivePageAgain()
        {
            // CONFIG reads GAIN 3 on channel A and GAIN 5 on channel B.
            this.bus.Hardware[0x00] = 1;
            // The CONFIG value depends on what PAGE holds in Hardware at the read: 1 gives 0x30
            // and anything else gives 0x50. The transaction's own PAGE writes land in Hardware
            // through WriteRegisters, which is what switches the answer.
            this.bus.Reading = address => address == 0x10 ? (this.bus.Hardware[0x00] == 1 ? 0x30 : 0x50) : this.bus.Hardware[address];
            var read = this.broker.Create<ReadRegisterMapTransaction>();
            // The subsystem that holds the chip suspends the change events while the map is read.
            read.Context = new EvalSubsystem(new EventMediator());
            read.MemoryMap = this.map;

            // Both pages have to be selected through PAGE in turn for the two GAIN values below to
            // differ.
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();

            var gain = (IPagedBitField)this.map.BitFields.Single(b => b.UniqueId == "gain");
            Assert.Equal(new BigInteger(3), gain.GetData(0, DeviceDataLevel.Software));
            Assert.Equal(new BigInteger(5), gain.GetData(1, DeviceDataLevel.Software));
            Assert.Equal(0, this.map.PageGroups.Single().ActivePageIndex);
            // PAGE ends at 1 and index 0 is active, so page A was selected again after page B was
            // read.
            Assert.Equal(new BigInteger(1), this.bus.Hardware[0x00]);
        }

        [Fact]
        public void GetBitfieldWithNoPageGivenReadsThePageActiveAtEachRun()
        {
            ((IPagedBitField)this.map.BitFields.Single(b => b.UniqueId == "gain")).SetData(1, 5);
            // Built directly rather than through the broker; this first run happens while page 0
            // is active.
            var get = new MemoryMap.Control.GetBitfieldTransaction { MemoryMap = this.map, BitfieldName = "gain" };
            TransactionManager.ExecuteTransaction(get);

            this.map.PageGroups.Single().ActivePageIndex = 1;
            TransactionManager.ExecuteTransaction(get);
            get.TryThrow();

            // 5 is page 1's value, so the second run read the page active at that run.
            Assert.Equal(new BigInteger(5), get.Result);
        }

        [Fact]
        public void ReadBitfieldWithNoPageGivenAnswersTheBitsReadFromTheChip()
        {
            // 0x30 is 0b0011_0000, so bits 6..4 give GAIN 3; page A, the reset selection, is the
            // active one.
            this.bus.Hardware[0x10] = 0x30;
            var read = new MemoryMap.Control.ReadBitfieldTransaction { MemoryMap = this.map, BitfieldName = "gain" };

            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();

            Assert.Equal(new BigInteger(3), read.Result);
        }

        [Fact]
        public void CopyingAPageTellsTheBitFieldsOfTheChange()
        {
            var gain = (IPagedBitField)this.map.BitFields.Single(b => b.UniqueId == "gain");
            gain.SetData(0, 5);
            var changes = 0;
            ((IBitElement)gain).DataChanged += (sender, e) => changes++;

            var config = (IPagedRegister)this.map.RegisterMaps.Single().Registers.Single(r => r.Address == 0x10);
            // Copies the data of page index 0 to each index in the array, here only page 1.
            config.CopyPageData(config.PageGroup, 0, new[] { 1 });

            Assert.Equal(new BigInteger(5), gain.GetData(1, DeviceDataLevel.Software));
            // Only that some DataChanged event fired is checked, not how many.
            Assert.NotEqual(0, changes);
        }

        [Fact]
        public void RestoredActivePageIsShownByItsRegisters()
        {
            var config = (IPagedRegister)this.map.RegisterMaps.Single().Registers.Single(r => r.Address == 0x10);
            // Sets CONFIG's data on page index 1 only; page 0, the active one, keeps its reset
            // value 0.
            config.SetData(1, 0x50);
            var stored = config.PageGroup.SerializeNode();
            // The serialized page group is changed to say page 1 was active before it is read
            // back.
            stored.SetAttributeValue("ActivePageIndex", 1);

            config.PageGroup.DeSerializeNode(stored);

            // The register's software data now follows the restored active page, 0x50, not page
            // 0's reset value.
            Assert.Equal(new BigInteger(0x50), config.GetData(DeviceDataLevel.Software));
        }
    }
}

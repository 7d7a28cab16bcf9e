/*
 * Runs the USBi SPI and I2C write-read handlers through the transaction manager against
 * RecordingUsbi and checks both the recorded transfers and the result bytes. The constructor
 * resolves the handler factory from the Hardware.UsbiSupport plug-in, wires a broker and a
 * transaction manager, and builds an AdapterController asking for the SpiWriteRead and
 * I2CWriteRead handlers. Each test takes a handler from the controller, sets its properties,
 * queues the adapter's answers and executes it, then either rethrows its failure with TryThrow or
 * inspects ErrorCause.
 */
using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.UsbiSupport.Protocol;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Hardware.UsbiSupport.Tests
{
    public sealed class UsbiTests
    {
        private readonly TransactionBroker broker;
        private readonly RecordingUsbi adapter = new RecordingUsbi();
        private readonly AdapterController controller;

        public UsbiTests()
        {
            // The handlers that the plug-in Hardware.UsbiSupport registers under the names the controller asks for.
            var handlers = PluginContainer.Install("Hardware.UsbiSupport").Resolve<IGenericFactory>();
            this.broker = new TransactionBroker(handlers, null, new TransactionPropertyParser());
            // The manager is not kept; the tests call the static
            // TransactionManager.ExecuteTransaction afterwards.
            new TransactionManager(this.broker, new NoPolling());
            this.controller = new AdapterController(this.adapter, this.broker, "SpiWriteRead", "I2CWriteRead");
        }

        private UsbiSpiWriteReadHandler Spi(int bitsPerWord)
        {
            var spi = (UsbiSpiWriteReadHandler)this.controller.ProtocolHandlerManager.GetHandler("SpiWriteRead", null);
            // Every SPI test starts half duplex with one word size for writes and reads; the
            // full-duplex test turns it off again.
            spi.HalfDuplex = true;
            spi.BitsPerWriteWord = bitsPerWord;
            spi.BitsPerReadWord = bitsPerWord;
            return spi;
        }

        [Fact]
        public void SpiWriteReadSendsEachWordByteReversedOnTheNextChipSelectAndKeepsTheRequestedReadWords()
        {
            var spi = this.Spi(16);
            spi.CSIndex = 1;
            spi.WriteBytes = new byte[] { 0x12, 0x34, 0x56, 0x78 };
            spi.ReadWordCount = 1;
            this.adapter.Answers.Enqueue(new byte[] { 0xAA, 0xBB });
            this.adapter.Answers.Enqueue(new byte[] { 0xCC, 0xDD });

            // Two 16-bit words give two transfers of 2 bytes each; each word goes out
            // byte-reversed (12 34 becomes 34-12), CSIndex 1 appears as cs2, and because
            // ReadWordCount is 1 only the first answer is kept, reversed from AA BB to BB AA.
            TransactionManager.ExecuteTransaction(spi);
            spi.TryThrow();

            Assert.Equal(new[] { "spi write-read cs2 34-12 2", "spi write-read cs2 78-56 2" }, this.adapter.Transfers);
            Assert.Equal(new byte[] { 0xBB, 0xAA }, ((ITransactionResult<byte[]>)spi).Result);
        }

        [Fact]
        public void SpiWriteReadOfMoreWordsThanWrittenPadsWithIdleHighWordsAndReadsThemAll()
        {
            var spi = this.Spi(8);
            spi.WriteBytes = new byte[] { 0x12 };
            spi.ReadWordCount = 2;
            spi.MosiIdleHigh = true;
            this.adapter.Answers.Enqueue(new byte[] { 0xAA });
            this.adapter.Answers.Enqueue(new byte[] { 0xBB });

            // One written byte but two read words: the second transfer sends 0xFF as padding, and
            // CSIndex left at its default shows up as cs1.
            TransactionManager.ExecuteTransaction(spi);
            spi.TryThrow();

            Assert.Equal(new[] { "spi write-read cs1 12 1", "spi write-read cs1 FF 1" }, this.adapter.Transfers);
            Assert.Equal(new byte[] { 0xAA, 0xBB }, ((ITransactionResult<byte[]>)spi).Result);
        }

        [Fact]
        public void SpiWriteWithoutDataSendsIdleHighWordsWhenMosiIdlesHigh()
        {
            var spi = this.Spi(8);
            spi.WriteBytes = null;
            spi.WriteWordCount = 2;
            spi.MosiIdleHigh = true;

            TransactionManager.ExecuteTransaction(spi);
            spi.TryThrow();

            // No answers are queued because plain writes read nothing.
            Assert.Equal(new[] { "spi write cs1 FF", "spi write cs1 FF" }, this.adapter.Transfers);
        }

        [Fact]
        public void SpiReadOnlyReadsOneWordPerTransferInBufferOrder()
        {
            var spi = this.Spi(16);
            spi.WriteWordCount = 0;
            spi.ReadWordCount = 2;
            this.adapter.Answers.Enqueue(new byte[] { 0x01, 0x02 });
            this.adapter.Answers.Enqueue(new byte[] { 0x03, 0x04 });

            TransactionManager.ExecuteTransaction(spi);
            spi.TryThrow();

            // Each 16-bit answer is reversed within its word: 01 02 and 03 04 become 02 01 04 03.
            Assert.Equal(new[] { "spi read cs1 2", "spi read cs1 2" }, this.adapter.Transfers);
            Assert.Equal(new byte[] { 0x02, 0x01, 0x04, 0x03 }, ((ITransactionResult<byte[]>)spi).Result);
        }

        [Fact]
        public void FullDuplexSpiFailsBeforeAnyTransfer()
        {
            var spi = this.Spi(8);
            spi.HalfDuplex = false;
            spi.WriteBytes = new byte[] { 0x01 };

            // No TryThrow here: the failure stays on the handler as ErrorCause, and nothing
            // reaches the adapter.
            TransactionManager.ExecuteTransaction(spi);

            Assert.IsType<NotSupportedException>(spi.ErrorCause);
            Assert.Empty(this.adapter.Transfers);
        }

        [Fact]
        public void I2CWriteReadWritesTheFirstWriteCountBytesThenReads()
        {
            var i2c = (UsbiI2CWriteReadHandler)this.controller.ProtocolHandlerManager.GetHandler("I2CWriteRead", null);
            i2c.SlaveAddress = 0x50;
            i2c.RepeatStart = true;
            i2c.WriteBytes = new byte[] { 0x10, 0x99 };
            i2c.WriteCount = 1;
            i2c.ReadCount = 2;
            this.adapter.Answers.Enqueue(new byte[] { 0x3C, 0x7E });

            TransactionManager.ExecuteTransaction(i2c);
            i2c.TryThrow();

            // WriteCount 1 sends only 0x10 of the two WriteBytes; the read result keeps the
            // adapter's byte order.
            Assert.Equal(new[] { "i2c write 0x50 10 restart", "i2c read 0x50 2" }, this.adapter.Transfers);
            Assert.Equal(new byte[] { 0x3C, 0x7E }, ((ITransactionResult<byte[]>)i2c).Result);
        }

        [Fact]
        public void I2CWithNothingToWriteOrReadFails()
        {
            var i2c = (UsbiI2CWriteReadHandler)this.controller.ProtocolHandlerManager.GetHandler("I2CWriteRead", null);

            // With nothing configured there is neither a write nor a read to do.
            TransactionManager.ExecuteTransaction(i2c);

            Assert.IsType<InvalidOperationException>(i2c.ErrorCause);
        }

        [Fact]
        public void I2CSettingsOutsideTheAdapterRangeAreCoercedOrRefused()
        {
            var i2c = (UsbiI2CWriteReadHandler)this.controller.ProtocolHandlerManager.GetHandler("I2CWriteRead", null);

            i2c.Configure("SerialClockHz", 5000);
            var low = i2c.SerialClockHz;
            i2c.Configure("SerialClockHz", 1000000);

            // 5000 Hz is raised to 10000 and 1000000 Hz lowered to 400000, while bus 1 and the
            // slave addresses 0x51 and 0x80 throw ValidationException instead of being adjusted.
            Assert.Equal(10000, low);
            Assert.Equal(400000, i2c.SerialClockHz);
            Assert.Throws<ValidationException>(() => i2c.Configure("Bus", 1));
            Assert.Throws<ValidationException>(() => i2c.Configure("SlaveAddress", 0x51));
            Assert.Throws<ValidationException>(() => i2c.Configure("SlaveAddress", 0x80));
        }
    }
}

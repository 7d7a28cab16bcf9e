/*
 * Runs the Hsdac protocol handlers through the real TransactionBroker and TransactionManager
 * against a RecordingBoard, and checks the exact transfer lines and SPI settings each
 * configuration produces. The constructor wires a broker to a NamedFactory handler table and
 * builds a BoardController over the board. Each run test goes through ExecuteTransaction and then
 * TryThrow, because a failed run stores its error in ErrorCause instead of throwing. The
 * validation tests call Configure, which throws ValidationException on values a handler refuses,
 * while plain property sets go straight through.
 */
using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.HsdacSupport.Protocol;
using DortaTor.Csa.Transactions;
using DortaTor.IXNEBEX.EvaluationBoards;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Hardware.HsdacSupport.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts with an empty board and a
    /// fresh controller and broker.
    /// </summary>
    public sealed class HsdacTests
    {
        private readonly RecordingBoard board = new RecordingBoard();
        private readonly BoardController controller;

        public HsdacTests()
        {
            // The keys carry the "Hardware.HsdacSupport" prefix that BoardController gives its
            // ProtocolHandlerManager, followed by the short names passed to it below.
            var handlers = new NamedFactory()
                .Add("Hardware.HsdacSupport.SpiWriteRead", typeof(HsdacSpiWriteReadHandler))
                .Add("Hardware.HsdacSupport.GpioWrite", typeof(HsdacGpioWriteHandler))
                .Add("Hardware.HsdacSupport.GpioDirection", typeof(HsdacGpioDirectionHandler));
            var broker = new TransactionBroker(handlers, null, new TransactionPropertyParser());
            // The manager is built and not kept; the tests then run handlers through the static
            // TransactionManager.ExecuteTransaction.
            new TransactionManager(broker, new NoPolling());
            this.controller = new BoardController(this.board, broker, "SpiWriteRead", "GpioWrite", "GpioDirection");
        }

        /// <summary>
        /// A name that maps to a handler of another type makes the cast throw InvalidCastException.
        /// </summary>
        private T Handler<T>(string name) where T : ProtocolHandler => (T)this.controller.ProtocolHandlerManager.GetHandler(name, null);

        private HsdacSpiWriteReadHandler Spi(int bitsPerWord)
        {
            // Half duplex with equal read and write word widths is set on every handler, since the
            // full-duplex test shows HalfDuplex false is refused.
            var spi = this.Handler<HsdacSpiWriteReadHandler>("SpiWriteRead");
            spi.HalfDuplex = true;
            spi.BitsPerWriteWord = bitsPerWord;
            spi.BitsPerReadWord = bitsPerWord;
            return spi;
        }

        [Fact]
        public void SpiWriteReadHoldsChipSelectFromEachWordWriteToItsReadAndAppliesTheBusSettings()
        {
            // Trace: with 16-bit words, the four write bytes form two words, and each word goes
            // out with its two bytes swapped (12 34 as 34-12), chip select held, followed by a
            // 2-byte read.
            var spi = this.Spi(16);
            // CSIndex 2 appears on the board as chip select 3; the other tests leave CSIndex alone
            // and see cs1.
            spi.CSIndex = 2;
            spi.SerialClockHz = 500000;
            spi.Cpol = true;
            spi.Cpha = true;
            spi.ThreeWire = true;
            spi.WriteBytes = new byte[] { 0x12, 0x34, 0x56, 0x78 };
            spi.ReadWordCount = 1;
            // One answer per read: two reads happen, one after each written word.
            this.board.Answers.Enqueue(new byte[] { 0xAA, 0xBB });
            this.board.Answers.Enqueue(new byte[] { 0xCC, 0xDD });

            TransactionManager.ExecuteTransaction(spi);
            spi.TryThrow();

            Assert.Equal(new[] { "write cs3 34-12 hold", "read cs3 2", "write cs3 78-56 hold", "read cs3 2" }, this.board.Transfers);
            // ReadWordCount 1 keeps only one word although two reads ran: the first answer, AA BB,
            // comes back byte-swapped as BB AA.
            Assert.Equal(new byte[] { 0xBB, 0xAA }, ((ITransactionResult<byte[]>)spi).Result);
            var settings = this.board.Settings.First();
            Assert.Equal(500000, settings.ClockFrequency);
            // Cpol true maps to a high idle clock, and Cpha true maps to transmit on the leading
            // clock with sampling at the middle.
            Assert.Equal(SPI_Settings.IdleStates.High, settings.ClockPolarity);
            Assert.Equal(SPI_Settings.TransmitClocks.Leading_Clock, settings.TransmitClock);
            Assert.Equal(SPI_Settings.InputSamplingTimes.At_Middle, settings.InputSamplingTime);
            Assert.Equal(SPI_Settings.WireCounts.Three_Wire, settings.WireCount);
        }

        [Fact]
        public void SpiWriteWithoutDataSendsIdleHighWordsWhenMosiIdlesHigh()
        {
            var spi = this.Spi(8);
            // With no data and WriteWordCount 2, the handler sends two 8-bit words of 0xFF,
            // because MosiIdleHigh is set; with no read to follow, chip select is released after
            // each word.
            spi.WriteBytes = null;
            spi.WriteWordCount = 2;
            spi.MosiIdleHigh = true;

            TransactionManager.ExecuteTransaction(spi);
            spi.TryThrow();

            Assert.Equal(new[] { "write cs1 FF", "write cs1 FF" }, this.board.Transfers);
        }

        [Fact]
        public void SpiWriteTakesItsWordCountFromEachRunsData()
        {
            var spi = this.Spi(8);
            spi.WriteBytes = new byte[] { 0x01 };
            // WriteWordCount is not set, so each run takes its word count from WriteBytes: one
            // word, then two on the same reused handler, for three writes in all.
            TransactionManager.ExecuteTransaction(spi);
            spi.TryThrow();

            spi.WriteBytes = new byte[] { 0x02, 0x03 };
            TransactionManager.ExecuteTransaction(spi);
            spi.TryThrow();

            Assert.Equal(new[] { "write cs1 01", "write cs1 02", "write cs1 03" }, this.board.Transfers);
        }

        [Fact]
        public void SpiReadOnlyReadsOneWordPerChipSelectInBufferOrder()
        {
            var spi = this.Spi(16);
            // Read-only: no words are written and each of the two reads is its own chip-select
            // frame. Answers 01 02 and 03 04 come back swapped within each word as 02 01 04 03.
            spi.WriteWordCount = 0;
            spi.ReadWordCount = 2;
            this.board.Answers.Enqueue(new byte[] { 0x01, 0x02 });
            this.board.Answers.Enqueue(new byte[] { 0x03, 0x04 });

            TransactionManager.ExecuteTransaction(spi);
            spi.TryThrow();

            Assert.Equal(new[] { "read cs1 2", "read cs1 2" }, this.board.Transfers);
            Assert.Equal(new byte[] { 0x02, 0x01, 0x04, 0x03 }, ((ITransactionResult<byte[]>)spi).Result);
        }

        [Fact]
        public void FullDuplexSpiIsRefusedAndTheRefusalStopsTheRunBeforeAnyTransfer()
        {
            var spi = this.Spi(8);
            spi.WriteBytes = new byte[] { 0x01 };

            // Configure refuses HalfDuplex false, which leaves the handler in a state that makes
            // the run fail. ExecuteTransaction does not throw; the failure shows as ErrorCause,
            // and the board logs nothing.
            Assert.Throws<ValidationException>(() => spi.Configure("HalfDuplex", false));
            TransactionManager.ExecuteTransaction(spi);

            Assert.IsType<Exception<ProtocolExceptionArgs>>(spi.ErrorCause);
            Assert.Empty(this.board.Transfers);
        }

        [Fact]
        public void AWriteWordWidthOfNoWholeBytesIsRefused()
        {
            // 12 bits is not a whole number of bytes.
            Assert.Throws<ValidationException>(() => this.Spi(8).Configure("BitsPerWriteWord", 12));
        }

        [Fact]
        public void SpiClockIsCoercedToTheBoardsThreeRates()
        {
            var spi = this.Spi(8);

            // In these three cases each request lands on the highest of the board's three rates
            // not above it: 300000 becomes 125000, 1000000 becomes 500000 and 3000000 becomes
            // 2000000.
            spi.Configure("SerialClockHz", 300000);
            var slow = spi.SerialClockHz;
            spi.Configure("SerialClockHz", 1000000);
            var middle = spi.SerialClockHz;
            spi.Configure("SerialClockHz", 3000000);

            Assert.Equal(new[] { 125000, 500000, 2000000 }, new[] { slow, middle, spi.SerialClockHz });
        }

        [Fact]
        public void GpioWriteSetsThePortDataAndRefusesWhatTheBoardCannotDo()
        {
            var write = this.Handler<HsdacGpioWriteHandler>("GpioWrite");
            // A plain property set skips validation; the board logs the value unchanged as "gpio
            // 0x1234".
            write.Data = 0x1234;

            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            Assert.Equal(new[] { "gpio 0x1234" }, this.board.Transfers);
            // 2^32 is refused as port data, and so are Toggle true and AsOutput false on the
            // direction handler.
            Assert.Throws<ValidationException>(() => write.Configure("Data", BigInteger.One << 32));
            Assert.Throws<ValidationException>(() => write.Configure("Toggle", true));
            Assert.Throws<ValidationException>(() => this.Handler<HsdacGpioDirectionHandler>("GpioDirection").Configure("AsOutput", false));
        }
    }
}

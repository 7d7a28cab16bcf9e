/*
 * Test sequence that performs SPI reads at word sizes 8, 16, 24, 32 and 64 bits, first with MOSI
 * idling low and then high. Every byte read back must equal the idle level, 0x00 or 0xFF.
 * GetReader configures one handler for bus 0, mode 0 and chip select 0 active low. SetupRead sets
 * idle level, word size and count before each read, and CompareReadBack checks the bytes. Derived
 * classes change ReadCount to read more words per transfer.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace Board.Linduino.Sequences.Test
{
    [ContextName("SpiReadOne")]
    public class SpiReadOne : DeviceSequenceTransaction
    {
        /// <summary>
        /// Words per read for every transfer; SpiReadMany sets it to 128.
        /// </summary>
        protected int ReadCount { get; set; } = 1;

        protected bool MosiHigh { get; set; } = false;
        protected override void DoInvoke ()
        {
            var reader = this.GetReader();
            DoReadU8(reader);
            DoReadU16(reader);
            DoReadU24(reader);
            DoReadU32(reader);
            DoReadU64(reader);
            // From here on SetupRead sets MosiIdleHigh true, so the same five reads expect 0xFF
            // bytes instead of 0x00.
            MosiHigh = true;
            DoReadU8(reader);
            DoReadU16(reader);
            DoReadU24(reader);
            DoReadU32(reader);
            DoReadU64(reader);

        }

        protected ProtocolHandler GetReader ()
        {
            var reader = Context.LookupHandler(StandardHandlerId.SpiRead);
            reader.TryConfigure<ISpiReadHandler>(
                w => w.Bus = 0,
                w => w.Cpha = false,
                w => w.Cpol = false,
                w => w.CSActiveHigh = false,
                w => w.CSMode = 0,
                w => w.CSIndex = 0
                );
            return reader;
        }

        protected void SetupRead (ProtocolHandler reader, int wordSize, int readCount = 1)
        {
            reader.TryConfigure<ISpiReadHandler>
            (
                r => r.MosiIdleHigh = MosiHigh,
                r => r.BitsPerTransfer = wordSize,
                r => r.ReadWordCount = readCount
            );
        }

        protected void CompareReadBack (ProtocolHandler reader)
        {
            byte expected = 0;
            // The expected byte is taken from the idle level that SetupRead last set on the
            // handler.
            reader.RunIfType<ISpiReadHandler>(r => { expected = r.MosiIdleHigh ? (byte)0xFF : (byte)0; });
            byte[] readBytes;
            if (!reader.TryGetResult(out readBytes))
                throw new InvalidOperationException("Could not get byte[] readback data");
            // An empty readback passes, since All returns true for an empty array.
            if (!readBytes.All(b => b == expected))
                throw new Exception("Did not get the expected MOSI State");
        }
        /// <summary>
        /// Each DoRead method keeps the same order: configure, execute, surface any recorded error,
        /// then check the bytes.
        /// </summary>
        void DoReadU8 (ProtocolHandler reader)
        {
            SetupRead(reader, 8, ReadCount);
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            CompareReadBack(reader);
        }

        void DoReadU16 (ProtocolHandler reader)
        {
            SetupRead(reader, 16, ReadCount);
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            CompareReadBack(reader);
        }

        void DoReadU24 (ProtocolHandler reader)
        {
            SetupRead(reader, 24, ReadCount);
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            CompareReadBack(reader);
        }

        void DoReadU32 (ProtocolHandler reader)
        {
            SetupRead(reader, 32, ReadCount);
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            CompareReadBack(reader);
        }

        void DoReadU64 (ProtocolHandler reader)
        {
            SetupRead(reader, 64, ReadCount);
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            CompareReadBack(reader);
        }


    }
}

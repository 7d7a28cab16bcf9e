/*
 * Drives SPI test sequences that send a fixed byte pattern at word widths of 8, 16, 24, 32 and 64
 * bits. SpiWriteOne looks up and configures one SPI write handler, then for each width it sets the
 * word size, count and payload, executes the transaction and rethrows any stored handler error.
 * SpiWriteReadOne does the same through a write-read handler and also requires the bytes read back
 * to equal the bytes written. SpiWriteReadMany reuses that flow with 128 words per transfer
 * instead of one.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.LinduinoSupport;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;

namespace Board.Linduino.Sequences.Test
{
    [ContextName( "SpiWriteOne" )]
    public class SpiWriteOne : DeviceSequenceTransaction
    {
        /// <summary>
        /// Widths run from narrowest to widest on one shared handler; each step overwrites the
        /// previous step's word size, count and payload.
        /// </summary>
        protected override void DoInvoke()
        {
            var writer = GetWriter();

            DoWriteU8( writer );
            DoWriteU16( writer );
            DoWriteU24( writer );
            DoWriteU32( writer );
            DoWriteU64( writer );
        }


        /// <summary>
        /// Number of words sent per width; subclasses may change it before DoInvoke runs.
        /// </summary>
        protected int WriteCount { get; set; } = 1;
        /// <summary>
        /// Eight bytes in host byte order; every word takes its bytes from the front of this array,
        /// so all words in a transfer are identical.
        /// </summary>
        private static readonly byte[] WriteOnePattern = BitConverter.GetBytes( 0x8877_6655_4433_2211 );
        /// <summary>
        /// Bus, clock, SPI mode and chip-select settings are applied once here and stay on the
        /// handler across all widths.
        /// </summary>
        protected ProtocolHandler GetWriter()
        {
            var writer = Context.LookupHandler( StandardHandlerId.SpiWrite );
            writer.TryConfigure<ISpiWriteHandler>(
                w => w.Bus = 0,
                w => w.SerialClockHz = 1_000_000,
                w => w.Cpha = false,
                w => w.Cpol = false,
                w => w.CSActiveHigh = false,
                w => w.CSMode = 0,
                w => w.CSIndex = 0
            );
            return writer;
        }
        protected void SetupWrite( ProtocolHandler writer, int wordSize, int wordCount )
        {
            // Rounds bits up to whole bytes, for example 24 bits gives 3 and 64 bits gives all 8
            // pattern bytes.
            var bytesPerTransfer = (int)Math.Ceiling( wordSize / 8.0 );
            // Builds wordCount copies of the leading pattern bytes, for example 128 words of 24
            // bits give 384 bytes.
            var writeData = Enumerable.Range( 0, wordCount )
                .SelectMany( i => WriteOnePattern.Take( bytesPerTransfer ) )
                .ToArray();
            writer.TryConfigure<ISpiWriteHandler>(
                w => w.BitsPerTransfer = wordSize,
                w => w.WriteWordCount = wordCount,
                w => w.WriteBytes = writeData
            );
        }
        /// <summary>
        /// Each width helper follows the same order: configure, execute, then TryThrow so a failed
        /// transfer stops the sequence before the next width.
        /// </summary>
        private void DoWriteU8( ProtocolHandler writer )
        {
            SetupWrite( writer, 8, WriteCount );
            TransactionManager.ExecuteTransaction( writer );
            writer.TryThrow();
        }
        private void DoWriteU16( ProtocolHandler writer )
        {
            SetupWrite( writer, 16, WriteCount );
            TransactionManager.ExecuteTransaction( writer );
            writer.TryThrow();
        }
        private void DoWriteU24( ProtocolHandler writer )
        {
            SetupWrite( writer, 24, WriteCount );
            TransactionManager.ExecuteTransaction( writer );
            writer.TryThrow();
        }
        private void DoWriteU32( ProtocolHandler writer )
        {
            SetupWrite( writer, 32, WriteCount );
            TransactionManager.ExecuteTransaction( writer );
            writer.TryThrow();
        }
        private void DoWriteU64( ProtocolHandler writer )
        {
            SetupWrite( writer, 64, WriteCount );
            TransactionManager.ExecuteTransaction( writer );
            writer.TryThrow();
        }
    }

    [ContextName( "SpiWriteReadOne" )]
    public class SpiWriteReadOne : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var writeReader = GetWriteReader();

            DoWriteReadU8( writeReader );
            DoWriteReadU16( writeReader );
            DoWriteReadU24( writeReader );
            DoWriteReadU32( writeReader );
            DoWriteReadU64( writeReader );
        }
        /// <summary>
        /// ReadCount is passed to the handler as its read word count alongside WriteCount.
        /// </summary>
        protected int WriteCount { get; set; } = 1;
        protected int ReadCount { get; set; } = 1;
        private static readonly byte[] WriteOnePattern = BitConverter.GetBytes( 0x8877_6655_4433_2211 );
        /// <summary>
        /// Unlike the write-only setup, no serial clock rate is set here, so the handler keeps
        /// whatever rate it already has.
        /// </summary>
        protected ProtocolHandler GetWriteReader()
        {
            var writeReader = Context.LookupHandler( StandardHandlerId.SpiWriteRead );
            writeReader.TryConfigure<ISpiWriteReadHandler>(
                w => w.HalfDuplex = false,
                w => w.ThreeWire = false,
                w => w.Bus = 0,
                w => w.Cpha = false,
                w => w.Cpol = false,
                w => w.CSActiveHigh = false,
                w => w.CSMode = 0,
                w => w.CSIndex = 0
            );
            return writeReader;
        }
        /// <summary>
        /// Payload is built exactly as in SpiWriteOne.SetupWrite, so the expected readback has the
        /// same length of wordCount times the rounded byte width.
        /// </summary>
        protected void SetupWriteRead( ProtocolHandler writeReader, int wordSize, int wordCount, int readCount = 1 )
        {
            var bytesPerTransfer = (int)Math.Ceiling( wordSize / 8.0 );
            var writeData = Enumerable.Range( 0, wordCount )
                .SelectMany( i => WriteOnePattern.Take( bytesPerTransfer ) )
                .ToArray();
            writeReader.TryConfigure<ISpiWriteReadHandler>(
                w => w.BitsPerTransfer = wordSize,
                w => w.WriteWordCount = wordCount,
                w => w.ReadWordCount = readCount,
                w => w.WriteBytes = writeData
            );
        }
        protected void CompareReadBack( ProtocolHandler writeReader )
        {
            byte[] expected = null;
            // Expected data is read back from the handler's configured WriteBytes rather than
            // rebuilt, so it always matches what SetupWriteRead last set.
            writeReader.RunIfType<ISpiWriteReadHandler>( w => expected = w.WriteBytes );
            // A missing or non-byte-array result is reported separately from a data mismatch.
            if ( !writeReader.TryGetResult<byte[]>( out var readBack ) )
            {
                throw new InvalidOperationException( "Could not get byte[] readback data" );
            }
            // Passes only when readback and written bytes agree in both length and order.
            if ( !( readBack.SequenceEqual( expected ) ) )
            {
                throw new DortaTor.Csa.Exceptions.Exception<HardwareExceptionArgs>( new LinduinoHardwareExceptionArgs(), "Did not get the expected sequence reading back from SPI" );
            }
        }

        /// <summary>
        /// The handler error is rethrown before comparing, so CompareReadBack only sees results of
        /// transfers that did not fail.
        /// </summary>
        private void DoWriteReadU8( ProtocolHandler writeReader )
        {
            SetupWriteRead( writeReader, 8, WriteCount, ReadCount );
            TransactionManager.ExecuteTransaction( writeReader );
            // Every width rethrows a stored handler error before comparing.
            writeReader.TryThrow();
            CompareReadBack( writeReader );
        }
        private void DoWriteReadU16( ProtocolHandler writeReader )
        {
            SetupWriteRead( writeReader, 16, WriteCount, ReadCount );
            TransactionManager.ExecuteTransaction( writeReader );
            writeReader.TryThrow();
            CompareReadBack( writeReader );
        }
        private void DoWriteReadU24( ProtocolHandler writeReader )
        {
            SetupWriteRead( writeReader, 24, WriteCount, ReadCount );
            TransactionManager.ExecuteTransaction( writeReader );
            writeReader.TryThrow();
            CompareReadBack( writeReader );
        }
        private void DoWriteReadU32( ProtocolHandler writeReader )
        {
            SetupWriteRead( writeReader, 32, WriteCount, ReadCount );
            TransactionManager.ExecuteTransaction( writeReader );
            writeReader.TryThrow();
            CompareReadBack( writeReader );
        }
        private void DoWriteReadU64( ProtocolHandler writeReader )
        {
            SetupWriteRead( writeReader, 64, WriteCount, ReadCount );
            TransactionManager.ExecuteTransaction( writeReader );
            writeReader.TryThrow();
            CompareReadBack( writeReader );
        }
    }

    /// <summary>
    /// Runs the same five widths and checks as SpiWriteReadOne, but with larger transfers.
    /// </summary>
    [ContextName( "SpiWriteReadMany" )]
    public class SpiWriteReadMany : SpiWriteReadOne
    {
        /// <summary>
        /// Counts are set in the constructor so they are in place before DoInvoke builds any
        /// payload, giving 128 words per width, for example 1024 bytes at 64 bits.
        /// </summary>
        public SpiWriteReadMany()
        {
            WriteCount = 128;
            ReadCount = 128;
        }
    }
}

/*
 * Drives register reads and writes over SPI. Each register's command is built by subclass hooks,
 * and the commands are packed back to back into one buffer. The whole batch then runs as a single
 * transaction on a protocol handler looked up from Parent. CheckHandler must run before each
 * operation: it looks up and configures the writer and reader once, then sets Access to show which
 * of them succeeded. The width settings decide whether reads are half duplex (command then
 * payload) or full-duplex words carrying both, and they fix how many bytes each register takes in
 * the buffers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using Math = System.Math;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    /// <summary>
    ///     SPI implementation of a register control
    /// </summary>
    public abstract class SpiRegisterControllerBase : RegisterControllerBase
    {
        /// <summary>
        /// Set by CheckWidths. It is true when the read command or the payload is not a whole
        /// number of bytes, and then each read is sent and received as one full-duplex word of
        /// command plus payload.
        /// </summary>
        private bool duplexReadRequired;

        /// <summary>
        /// Both handlers are looked up and configured lazily by CheckHandler. They stay null until
        /// the first read or write.
        /// </summary>
        private ProtocolHandler spiReader;

        private ProtocolHandler spiWriter;

        /// <summary>Initializes a new instance of the <see cref="SpiRegisterControllerBase" /> class.</summary>
        /// <param name="isWriteOnly">if set to <c>true</c> [is write only].</param>
        /// <param name="readCommandWidth">Width of the read command.</param>
        /// <param name="writeCommandWidth">Width of the write command.</param>
        /// <param name="payloadWidth">Width of the payload.</param>
        protected SpiRegisterControllerBase(bool isWriteOnly, int readCommandWidth, int writeCommandWidth, int payloadWidth)
            : base(isWriteOnly)
        {
            ReadCommandWidth = readCommandWidth;
            WriteCommandWidth = writeCommandWidth;
            PayloadWidth = payloadWidth;
            CheckWidths();
        }

        /// <summary>Initializes a new instance of the <see cref="SpiRegisterControllerBase" /> class.</summary>
        protected SpiRegisterControllerBase()
            : this(false, 16, 16, 8)
        {
        }

        /// <summary>
        ///     Gets the SPI reader.
        /// </summary>
        protected ProtocolHandler SpiReader
        {
            get { return spiReader; }
        }

        /// <summary>
        ///     Gets the SPI writer.
        /// </summary>
        protected ProtocolHandler SpiWriter
        {
            get { return spiWriter; }
        }

        /// <summary>
        /// Widths are in bits. They are set by the constructor or by DeSerializeNode, and each time
        /// CheckWidths follows.
        /// </summary>
        protected int PayloadWidth { get; private set; }
        protected int WriteCommandWidth { get; private set; }
        protected int ReadCommandWidth { get; private set; }

        protected virtual bool DuplexReadRequired
        {
            get { return (duplexReadRequired); }
        }
        #region Overrides of RegisterControllerBase

        /// <summary>Reads the registers.</summary>
        /// <param name="registers">The registers.</param>
        public override BigInteger[] ReadRegisters(params IRegister[] registers)
        {
            var data = default(byte[]);
            var writeBytes = default(byte[]);
            var values = default(BigInteger[]);
            var readCount = registers == null ? 0 : registers.Length;
            // Bytes sent per register. Duplex sends the full command-plus-payload word, for
            // example (12+12)/8 = 3; half duplex sends only the command, for example 16/8 = 2.
            var packedRegisterDataBytes = DuplexReadRequired ? (ReadCommandWidth + PayloadWidth)/8 : ReadCommandWidth/8;
            int off = 0;

            if (registers == null || registers.Length == 0)
            {
                return new BigInteger[0];
            }

            CheckHandler();

            writeBytes = new byte[readCount*packedRegisterDataBytes];
            foreach (var reg in registers)
            {
                // The check runs while commands are being packed, so an over-wide register throws
                // before any transaction starts.
                if (reg.Width > PayloadWidth)
                {
                    string msg = String.Format("Attempted read from Reg:{0} at address 0x{1:X}, width {2} not supported by this register controller", reg.Name, reg.Address, reg.Width);
                    throw new Exceptions.Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.RegisterWidthNotSupported), msg);
                }

                // Only packedRegisterDataBytes bytes are copied, which drops any extra sign byte
                // or high bytes that GetReadCommandBytes returns.
                Array.Copy(GetReadCommandBytes(reg), 0, writeBytes, off, packedRegisterDataBytes);
                off += packedRegisterDataBytes;
            }

            // Word widths were set once in CheckHandler; each call changes only the buffer and the
            // word counts, with one word per register.
            spiReader.TryConfigure<ISpiWriteReadHandler>(
                s => s.WriteBytes = writeBytes,
                s => s.ReadWordCount = readCount,
                s => s.WriteWordCount = readCount);
            TransactionManager.ExecuteTransaction(spiReader);
            // Handler errors are raised here first. A transaction that completes without result
            // data throws the read-missing error below.
            spiReader.TryThrow();
            if (!spiReader.TryGetResult(out data))
            {
                throw new Exceptions.Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.ReadDataMissingOrInvalid), "Register Read failed, result not available");
            }

            values = new BigInteger[readCount];
            // Duplex results are full words of the same size as the commands. Half-duplex results
            // hold only the payload, which is then a whole number of bytes, for example 1 byte for
            // 8 bits.
            packedRegisterDataBytes = DuplexReadRequired ? packedRegisterDataBytes : (int) Math.Ceiling(PayloadWidth/ 8d);
            var rawBytes = new byte[packedRegisterDataBytes + 1]; // + 1 for sign extension
            // rawBytes is shared across iterations and its last byte is never written. It stays
            // zero, so each value decodes as non-negative.
            for (var i = 0; i < readCount; i++)
            {
                Array.Copy(data, i * packedRegisterDataBytes, rawBytes, 0, packedRegisterDataBytes);
                values[i] = ProcessRawReadData(registers[i], rawBytes);
            }

            return (values);
        }

        /// <summary>
        ///     Writes the specified registers using the SPI bus, no read back.
        /// </summary>
        /// <param name="registers">The registers to write</param>
        public override void WriteRegisters(params IRegister[] registers)
        {
            // CheckWidths guarantees that PayloadWidth + WriteCommandWidth is a multiple of 8, so
            // the result is exact: 16 + 8 gives 3 bytes per register.
            var packedRegisterDataBytes = (int) Math.Ceiling((PayloadWidth + WriteCommandWidth)/8d);
            var writeBytes = default(byte[]);
            var registerBuffer = default(byte[]);
            int off = 0;

            if (registers == null || registers.Length == 0)
            {
                return;
            }

            CheckHandler();

            writeBytes = new byte[registers.Length*packedRegisterDataBytes];
            foreach (var reg in registers)
            {
                if (reg.Width > PayloadWidth)
                {
                    string msg = String.Format("Attempted write Reg:{0} at address 0x{1:X}, width {2} not supported by this register controller", reg.Name, reg.Address, reg.Width);
                    throw new Exceptions.Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.RegisterWidthNotSupported), msg);
                }

                // Negative data is refused before any encoding.
                if (reg.Data.Sign < 0)
                {
                    throw new Exceptions.Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.DataMustBeUnsigned), "Register Data was negative, invalid sign extension, could not write the register");
                }

                registerBuffer = GetWriteCommandBytes(reg);
                // Math.Min trims the extra bytes ToByteArray can add. Address 0x80 with data 0x34
                // and an 8-bit payload is 0x8034, encoded as 34 80 00, and only 34 80 is copied.
                // Shorter encodings leave the rest of the slot zero.
                Array.Copy(registerBuffer, 0, writeBytes, off, Math.Min(registerBuffer.Length, packedRegisterDataBytes));
                off += packedRegisterDataBytes;
            }

            // All registers are sent in one transaction, one write word each, and nothing is read
            // back.
            spiWriter.TryConfigure<ISpiWriteReadHandler>(
                s => s.WriteBytes = writeBytes,
                s => s.WriteWordCount = registers.Length);
            TransactionManager.ExecuteTransaction(spiWriter);
            spiWriter.TryThrow();
        }

        #endregion Overrides of RegisterControllerBase

        #region IXElementSerializable Implementation

        /// <summary>Deserializes the node.</summary>
        /// <param name="element">The element.</param>
        public override void DeSerializeNode(XElement element)
        {
            // The RegisterWidth attribute feeds both command widths and the AddressWidth attribute
            // feeds the payload width. CheckWidths can throw ArgumentException here, and handlers
            // already configured by CheckHandler keep their earlier widths.
            var regWidth = element.AttributeValue("RegisterWidth", 16);
            var addrWidth = element.AttributeValue("AddressWidth", 8);
            // Widths come from attributes with defaults of 16 and 8; the duplex flag is
            // recomputed from them here.
            ReadCommandWidth = regWidth;
            WriteCommandWidth = regWidth;
            PayloadWidth = addrWidth;
            CheckWidths();
        }

        #endregion IXElementSerializable Implementation

        #region Helpers

        /// <summary>Recomputes the duplex flag from the widths and checks that a write word is whole bytes.</summary>
        private void CheckWidths()
        {
            // Duplex is decided by the read command width, while the byte check uses the write
            // command width. For example, 12 and 12 gives duplex with 24 bits, 16 and 8 gives half
            // duplex, and 16 and 12 throws because 28 is not a multiple of 8.
            duplexReadRequired = ((ReadCommandWidth%8 != 0) || (PayloadWidth%8 != 0));
            if ((WriteCommandWidth + PayloadWidth)%8 != 0)
            {
                throw new ArgumentException("PayloadWidth and CommandWidth should add up to a multiple of 8 bits. Very few Micros will support this in hardware for SPI.");
            }
        }

        /// <summary>Checks the handler.</summary>
        protected void CheckHandler()
        {
            // acc records how far setup got: None if the writer lookup or configuration fails,
            // WriteOnly if only the reader fails, and ReadWrite when both succeed. The finally
            // block publishes it to Access, which raises AccessChanged only when the value
            // changes.
            var acc = DeviceControllerAccess.None;
            try
            {
                if (spiWriter == null)
                {
                    spiWriter = Parent.LookupHandler(StandardHandlerId.SpiWriteRead, null);
                    // The writer sends one command-plus-payload word per register and reads
                    // nothing.
                    spiWriter.TryConfigure<ISpiWriteReadHandler>(
                        s => s.BitsPerTransfer = PayloadWidth + WriteCommandWidth,
                        s => s.BitsPerWriteWord = PayloadWidth + WriteCommandWidth,
                        s => s.BitsPerReadWord = 0,
                        s => s.ReadWordCount = 0,
                        s => s.WriteWordCount = 1);
                }

                acc = DeviceControllerAccess.WriteOnly;

                if (spiReader == null)
                {
                    spiReader = Parent.LookupHandler(StandardHandlerId.SpiWriteRead, null);
                    // In duplex mode the reader uses one full-duplex word of command plus payload
                    // in each direction. Otherwise it works half duplex, writing a
                    // ReadCommandWidth command and then reading a PayloadWidth word. Handlers are
                    // configured only on their first lookup, so later width changes do not reach
                    // them.
                    spiReader.TryConfigure<ISpiWriteReadHandler>(
                        s => s.BitsPerTransfer = PayloadWidth + ReadCommandWidth,
                        s => s.BitsPerReadWord = DuplexReadRequired ? ReadCommandWidth + PayloadWidth : PayloadWidth,
                        s => s.BitsPerWriteWord = DuplexReadRequired ? ReadCommandWidth + PayloadWidth : ReadCommandWidth,
                        s => s.HalfDuplex = !DuplexReadRequired,
                        s => s.ReadWordCount = 1,
                        s => s.WriteWordCount = 1);
                }

                acc = DeviceControllerAccess.ReadWrite;
            }
            finally
            {
                Access = acc;
            }
        }

        #endregion Helpers
    }
}

/*
 * Carries out a half-duplex SPI transaction over the USB board interface, splitting WriteBytes and
 * the read result into words of BitsPerWriteWord and BitsPerReadWord bits. Each word is sent as
 * its own board transfer on chip select CSIndex + 1 with its bytes reversed, and each word read
 * back is reversed again before being stored. The board interface is taken from the controller
 * when the handler is locked and dropped when it unlocks.
 */
using System;
using System.Linq;
using DortaTor.Csa.Config;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using ValidationResult = DortaTor.Csa.Validation.ValidationResult;

namespace DortaTor.Csa.Hardware.UsbiSupport.Protocol
{
    [ContextName(typeof (ISpiWriteReadHandler))]
    public class UsbiSpiWriteReadHandler : ProtocolHandler, ISpiWriteReadHandler
    {
        private byte[] readBytes;
        private int readWordCount;
        private byte[] writeBytes = new byte[0];
        /// <summary>
        /// A value of -1 means the write word count is derived from the length of WriteBytes.
        /// </summary>
        private int writeWordCount = -1;

        public UsbiSpiWriteReadHandler()
        {
        }

        [ConfigValidate]
        public int SerialClockHz { get; set; }
        [ConfigValidate]
        public int CSDelayCycles { get; set; }

        public int CSIndex { get; set; }
        public int CSMode { get; set; }
        public bool CSActiveHigh { get; set; }
        public int Bus { get; set; }

        public bool Cpha { get; set; }
        public bool Cpol { get; set; }
        public int BitsPerTransfer { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptBase16 = true, ScriptOrder = 0)]
        public byte[] WriteBytes { get { return writeBytes; } set { writeBytes = value; } }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int WriteWordCount { get { return writeWordCount; } set { writeWordCount = value; } }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public int ReadWordCount { get { return readWordCount; } set { readWordCount = value; } }

        public bool MosiIdleHigh { get; set; }

        byte[] ITransactionResult<byte[]>.Result
        {
            get { return readBytes; }
        }

        public bool ThreeWire { get; set; }

        [ConfigValidate]
        public bool HalfDuplex { get; set; }
        public int BitsPerReadWord { get; set; }
        public int BitsPerWriteWord { get; set; }
        protected IADIUSBi Handle { get; set; }
        protected override void OnLocked()
        {
            IADIUSBi t;
            // Handle is set only when the controller provides the interface; otherwise it keeps
            // its previous value.
            if (Controller.TryGetInterface(out t))
            {
                Handle = t;   
            }
        }

        protected override void OnUnlocking()
        {
            Handle = null;
        }

        protected override void DoProtocolOperation()
        {
            int readWordCount = this.ReadWordCount;
            byte[] readData = new byte[0];

           
            if (HalfDuplex == false)
            {
                throw new NotSupportedException("Duplex Mode is not supported!");
            }
            BitsPerTransfer = BitsPerReadWord + BitsPerWriteWord;
            readWordCount = this.ReadWordCount;
            int writeWordCount = this.writeWordCount;
            // With no explicit count, words = bytes / (BitsPerWriteWord / 8), so 6 bytes of 16-bit
            // words give 3. A BitsPerWriteWord below 8 makes the divisor 0 and throws
            // DivideByZeroException.
            if ((writeWordCount < 0) && (this.writeBytes != null))
            {
                writeWordCount = this.writeBytes.Length / (this.BitsPerWriteWord / 8);
            }
            if (this.writeBytes == null)
            {
                this.writeBytes = new byte[writeWordCount * (this.BitsPerWriteWord / 8)];
                // A null WriteBytes is replaced by a buffer of writeWordCount words, filled with
                // 0xFF when MosiIdleHigh and with zeros otherwise.
                if (MosiIdleHigh == true)
                {
                    ArrayExtensions.Fill<byte>(this.writeBytes, 0xFF, 0);
                }
            }

            if (writeWordCount > 0)
            {
                if (readWordCount <= 0) // write only.
                {
                    var writeBuffer = new byte[this.BitsPerWriteWord / 8];
                    this.readBytes = new byte[0];
                    for (int i = 0; i < writeWordCount; i++)
                    {
                        // Words go out one per SpiWrite with their bytes reversed. With 16-bit
                        // words, {0x12,0x34,0x56,0x78} sends {0x34,0x12} and then {0x78,0x56}.
                        Array.Copy(writeBytes, i * writeBuffer.Length, writeBuffer, 0, writeBuffer.Length);
                        Array.Reverse(writeBuffer);
                        Handle.SpiWrite(writeBuffer, CSIndex + 1);
                    }
                    return;
                }
                else
                {
                    int count = BitsPerReadWord / 8;
                    var writeBuffer = new byte[this.BitsPerWriteWord / 8];

                    // Clocks as many words as the larger of the two counts, since each read word
                    // needs one write word sent with it.
                    if (writeWordCount > readWordCount) //acertain the writeWordCount is maxim
                    {
                        readWordCount = writeWordCount;
                    }
                    readBytes = new byte[readWordCount * count];

                    int writeByteSize = this.writeBytes.Length;
                    // Pads the WriteBytes field in place to one write word per exchange, with 0xFF
                    // padding when MosiIdleHigh and zero otherwise. The padded array stays visible
                    // through WriteBytes after the call.
                    Array.Resize<byte>(ref this.writeBytes, (readWordCount * (this.BitsPerWriteWord / 8)));

                    if (MosiIdleHigh == true)
                    {
                        ArrayExtensions.Fill<byte>(this.writeBytes, 0xFF, writeByteSize);
                    }
                    int index;
                    for (index = 0; index < readWordCount; index++)
                    {
                        Array.Copy(this.writeBytes, index * writeBuffer.Length, writeBuffer, 0, writeBuffer.Length);
                        Array.Reverse(writeBuffer);
                        // Each word is one write-then-read exchange returning count bytes, which
                        // are reversed back before being stored at word position index.
                        readData = this.Handle.SpiWriteRead(writeBuffer, CSIndex + 1, count);
                        Array.Reverse(readData);
                        Array.Copy(readData, 0, this.readBytes, (index * count), count);
                    }  
                    // Trims the result to the requested ReadWordCount. With 8-bit words,
                    // WriteWordCount 3 and ReadWordCount 1, three exchanges run and only the first
                    // read byte is kept.
                    Array.Resize<byte>(ref this.readBytes, ((ReadWordCount) * (this.BitsPerReadWord / 8)));
                }

            }
            else
            {
                // Read-only path, taken when there are no write words. It does one SpiRead of
                // BitsPerReadWord / 8 bytes per word and reverses each before storing it.
                int count = BitsPerReadWord / 8;
                readBytes = new byte[ReadWordCount * count];
                for (int i = 0; i < readWordCount; i++)
                {
                    readData = Handle.SpiRead(CSIndex + 1, count);
                    Array.Reverse(readData);
                    Array.Copy(readData, 0, this.readBytes, (i * count), count);
                }
            }
        }

        /// <summary>
        /// No validation rules are registered here, so this class does not range-check the
        /// ConfigValidate properties of this handler.
        /// </summary>
        protected override void CreateValidators()
        {
        }
    }
}

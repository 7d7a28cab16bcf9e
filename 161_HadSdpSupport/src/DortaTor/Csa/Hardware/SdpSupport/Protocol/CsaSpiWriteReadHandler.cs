using System;

using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Writes and reads words over the SDP's SPI port: in half duplex each written word is followed by a read word
    /// (write-then-read), in full duplex the read words are the ones clocked in while writing.
    /// </summary>
    [ContextName(typeof(ISpiWriteReadHandler))]
    public class CsaSpiWriteReadHandler : CsaSpiHandlerBase, ISpiWriteReadHandler
    {
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, ScriptBase16 = true)]
        public byte[] WriteBytes { get; set; } = new byte[0];

        /// <summary>
        /// -1: all words of <see cref="WriteBytes"/>.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int WriteWordCount { get; set; } = -1;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public int ReadWordCount { get; set; }

        public bool MosiIdleHigh { get; set; }
        public bool ThreeWire { get; set; }
        public bool HalfDuplex { get; set; } = true;
        public int BitsPerReadWord { get; set; } = 8;
        public int BitsPerWriteWord { get; set; } = 8;

        byte[] ITransactionResult<byte[]>.Result => this.ReadBytes;

        /// <summary>
        /// The bytes of the words read by the last operation.
        /// </summary>
        protected byte[] ReadBytes { get; set; }

        protected override void DoProtocolOperation()
        {
            int writeBytesPerWord = BytesPerWord(this.BitsPerWriteWord);
            int readBytesPerWord = BytesPerWord(this.BitsPerReadWord);
            int writeCount = this.WriteWordCount < 0 ? (this.WriteBytes?.Length ?? 0) / writeBytesPerWord : this.WriteWordCount;
            this.ReadBytes = new byte[this.ReadWordCount * readBytesPerWord];

            if (!this.HalfDuplex)
            {
                // Full duplex: one word width, the read words come in with the written ones.
                int count = Math.Max(writeCount, this.ReadWordCount);
                byte[] read = this.Transfer(Padded(this.WriteBytes, count, writeBytesPerWord, this.MosiIdleHigh), this.BitsPerWriteWord);
                Array.Copy(read, this.ReadBytes, Math.Min(read.Length, this.ReadBytes.Length));
                return;
            }

            // Write-then-read: a frame is the written word followed by the read word, under one chip select; least
            // significant byte first, its buffer holds the read word's bytes, then the written word's.
            this.BitsPerTransfer = this.BitsPerWriteWord + this.BitsPerReadWord;
            int frameBytes = BytesPerWord(this.BitsPerTransfer);
            int frames = Math.Max(writeCount, this.ReadWordCount);
            byte[] write = Padded(this.WriteBytes, frames, writeBytesPerWord, this.MosiIdleHigh);
            byte[] frameBuffer = new byte[frames * frameBytes];
            for (int i = 0; i < frames; i++)
            {
                Array.Copy(write, i * writeBytesPerWord, frameBuffer, (i + 1) * frameBytes - writeBytesPerWord, writeBytesPerWord);
                for (int b = 0; b < frameBytes - writeBytesPerWord; b++)
                {
                    frameBuffer[i * frameBytes + b] = this.MosiIdleHigh ? (byte)0xFF : (byte)0;
                }
            }

            byte[] frameRead = this.Transfer(frameBuffer, this.BitsPerTransfer);
            for (int i = 0; i < this.ReadWordCount; i++)
            {
                Array.Copy(frameRead, i * frameBytes, this.ReadBytes, i * readBytesPerWord, readBytesPerWord);
            }
        }

        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            ((CsaSpiWriteReadHandler)clone).ReadBytes = null;
        }
    }
}

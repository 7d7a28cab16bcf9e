/*
 * Reads ReadWordCount words over SPI by sending a buffer built by Padded with no write data, and
 * keeps the bytes clocked back as the transaction result; a clone starts with no result.
 */
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Reads words over the SDP's SPI port, clocking out idle words.
    /// </summary>
    [ContextName(typeof(ISpiReadHandler))]
    public class CsaSpiReadHandler : CsaSpiHandlerBase, ISpiReadHandler
    {
        /// <summary>
        /// Bytes returned by the last Transfer; null before the first operation and in each clone.
        /// </summary>
        private byte[] readBytes;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public int ReadWordCount { get; set; }

        public bool MosiIdleHigh { get; set; }

        byte[] ITransactionResult<byte[]>.Result => this.readBytes;

        protected override void DoProtocolOperation()
        {
            this.readBytes = this.Transfer(Padded(null, this.ReadWordCount, BytesPerWord(this.BitsPerTransfer), this.MosiIdleHigh), this.BitsPerTransfer);
        }

        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            ((CsaSpiReadHandler)clone).readBytes = null;
        }
    }
}

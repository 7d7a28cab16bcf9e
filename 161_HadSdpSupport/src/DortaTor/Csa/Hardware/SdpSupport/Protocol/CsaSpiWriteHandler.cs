/*
 * Sends WriteBytes over SPI as words of BitsPerTransfer bits, with WriteWordCount choosing how
 * many words go out.
 */
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Writes words over the SDP's SPI port.
    /// </summary>
    [ContextName(typeof(ISpiWriteHandler))]
    public class CsaSpiWriteHandler : CsaSpiHandlerBase, ISpiWriteHandler
    {
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, ScriptBase16 = true)]
        public byte[] WriteBytes { get; set; } = new byte[0];

        /// <summary>
        /// -1: all words of <see cref="WriteBytes"/>.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public int WriteWordCount { get; set; } = -1;

        protected override void DoProtocolOperation()
        {
            int bytesPerWord = BytesPerWord(this.BitsPerTransfer);
            // A negative count takes every whole word of WriteBytes, null counting as none: 7
            // bytes at 2 bytes a word give 3 words, and the odd byte is left out.
            int count = this.WriteWordCount < 0 ? (this.WriteBytes?.Length ?? 0) / bytesPerWord : this.WriteWordCount;
            this.Transfer(Padded(this.WriteBytes, count, bytesPerWord, false), this.BitsPerTransfer);
        }
    }
}

using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

using sdpApi1;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Runs a user command of the SDP firmware (CommandId with its Parameters), writing WriteBytes and reading ReadCount
    /// bytes back; the chips' capture controllers look it up as "CsaCustomCommand".
    /// </summary>
    [ContextName("CsaCustomCommand")]
    public class CsaCustomCommandHandler : CsaHandlerBase<SdpBase>, IGenericWriteReadHandler
    {
        private byte[] result;

        public uint CommandId { get; set; }

        public uint[] Parameters { get; set; }

        public int ReadCount { get; set; }

        public int WriteCount { get; set; }

        public byte[] WriteBytes { get; set; }

        byte[] ITransactionResult<byte[]>.Result => this.result;

        protected override void DoProtocolOperation()
        {
            this.Peripheral.userCmdU8(this.CommandId, this.Parameters ?? new uint[0], this.WriteBytes ?? new byte[0], this.ReadCount, out this.result);
        }
    }
}

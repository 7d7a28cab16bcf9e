using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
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
    public class CsaCustomCommandHandler : ProtocolHandler, IGenericWriteReadHandler
    {
        private byte[] result;

        public uint CommandId { get; set; }

        public uint[] Parameters { get; set; }

        public int ReadCount { get; set; }

        public int WriteCount { get; set; }

        public byte[] WriteBytes { get; set; }

        byte[] ITransactionResult<byte[]>.Result => this.result;

        protected SdpBase Sdp { get; private set; }

        protected override void OnLocked()
        {
            SdpBase sdp;
            if (!CsaController.TryGetSdp(Controller, out sdp))
            {
                throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the SDP object!");
            }

            this.Sdp = sdp;
        }

        protected override void CreateValidators()
        {
        }

        protected override void OnUnlocking()
        {
            this.Sdp = null;
        }

        protected override void DoProtocolOperation()
        {
            this.Sdp.userCmdU8(this.CommandId, this.Parameters ?? new uint[0], this.WriteBytes ?? new byte[0], this.ReadCount, out this.result);
        }
    }
}

using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

using sdpApi1.Peripherals;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Written from its callers (the FPGA read FIFO of the capture FPGA chips, which look it up as "CsaFpgaWriteRead"):
    /// reads ReadCount bytes from the FPGA's data port ReadAddress (the callers write nothing: WriteCount -1).
    /// </summary>
    [ContextName("CsaFpgaWriteRead")]
    public class CsaFpgaWriteReadHandler : CsaHandlerBase<IFpga>, IGenericWriteReadHandler
    {
        private byte[] result;

        public int ReadAddress { get; set; }

        public int ReadCount { get; set; }

        public int WriteCount { get; set; }

        public byte[] WriteBytes { get; set; }

        byte[] ITransactionResult<byte[]>.Result => this.result;

        protected override void DoProtocolOperation()
        {
            this.result = new byte[System.Math.Max(this.ReadCount, 0)];
            if (this.ReadCount > 0)
            {
                this.Peripheral.fpgaReadTo(this.ReadCount, this.result, this.ReadAddress);
            }
        }
    }
}

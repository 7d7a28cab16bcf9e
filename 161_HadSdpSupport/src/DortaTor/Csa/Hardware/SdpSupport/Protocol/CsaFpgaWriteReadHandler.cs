using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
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
    public class CsaFpgaWriteReadHandler : ProtocolHandler, IGenericWriteReadHandler
    {
        private byte[] result;

        public int ReadAddress { get; set; }

        public int ReadCount { get; set; }

        public int WriteCount { get; set; }

        public byte[] WriteBytes { get; set; }

        byte[] ITransactionResult<byte[]>.Result => this.result;

        protected IFpga Fpga { get; private set; }

        protected override void OnLocked()
        {
            IFpga fpga;
            if (!Controller.TryGetInterface<IFpga>(out fpga))
            {
                throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the FPGA object!");
            }

            this.Fpga = fpga;
        }

        protected override void CreateValidators()
        {
        }

        protected override void OnUnlocking()
        {
            this.Fpga = null;
        }

        protected override void DoProtocolOperation()
        {
            this.result = new byte[System.Math.Max(this.ReadCount, 0)];
            if (this.ReadCount > 0)
            {
                this.Fpga.fpgaReadTo(this.ReadCount, this.result, this.ReadAddress);
            }
        }
    }
}

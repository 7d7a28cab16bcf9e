using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Programs an image into the FPGA of the controller board, unless it is configured and no reload is asked for.
    /// </summary>
    [ContextName(typeof(IFpgaImageLoadHandler))]
    public class CsaFpgaImageHandler : CsaFpgaCheckHandler, IFpgaImageLoadHandler
    {
        private bool loaded;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public bool ForceReload { get; set; }

        bool ITransactionResult<bool>.Result => this.loaded;

        protected override void DoProtocolOperation()
        {
            if (!this.ForceReload && this.IsConfigured())
            {
                this.loaded = true;
                return;
            }

            this.loaded = this.Peripheral.programFpga(this.ImagePath) == 0 && this.IsConfigured();
        }
    }
}

using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

using sdpApi1.Peripherals;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Whether the FPGA of the controller board holds a configuration.
    /// </summary>
    [ContextName(typeof(IFpgaImageCheckHandler))]
    public class CsaFpgaCheckHandler : CsaHandlerBase<IFpga>, IFpgaImageCheckHandler
    {
        private bool result;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string ImagePath { get; set; }

        public string ChipComponentId { get; set; }

        public string SelectionGroupId { get; set; }

        bool ITransactionResult<bool>.Result => this.result;

        protected override void DoProtocolOperation()
        {
            this.result = this.IsConfigured();
        }

        protected bool IsConfigured()
        {
            bool loaded = false;
            this.Peripheral.fpgaConfigStatus(ref loaded);
            return loaded;
        }
    }
}

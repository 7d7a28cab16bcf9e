using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

using sdpApi1.Peripherals;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Whether the FPGA of the controller board holds a configuration.
    /// </summary>
    [ContextName(typeof(IFpgaImageCheckHandler))]
    public class CsaFpgaCheckHandler : ProtocolHandler, IFpgaImageCheckHandler
    {
        private bool result;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public string ImagePath { get; set; }

        public string ChipComponentId { get; set; }

        public string SelectionGroupId { get; set; }

        bool ITransactionResult<bool>.Result => this.result;

        protected IFpga Fpga { get; private set; }

        protected override void OnLocked()
        {
            IFpga fpga;
            if (!Controller.TryGetInterface<IFpga>(out fpga))
            {
                throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the IFpga object!");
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
            this.result = this.IsConfigured();
        }

        protected bool IsConfigured()
        {
            bool loaded = false;
            this.Fpga.fpgaConfigStatus(ref loaded);
            return loaded;
        }
    }
}

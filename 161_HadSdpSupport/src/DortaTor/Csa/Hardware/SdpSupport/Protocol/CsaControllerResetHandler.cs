using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

using sdpApi1.Peripherals;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// The controller reset that the capture boards run before they load their FPGA image (as ResetController,
    /// ControllerRecycle, ControllerReset, FpgaReset or FpgaMemoryMapReload): its result tells whether the image must be
    /// loaded again, which is so when a reload is asked for or the controller's FPGA holds no configuration.
    /// </summary>
    public class CsaControllerResetHandler : CsaHandlerBase<IFpga>, ITransactionResult<bool>
    {
        private bool reload;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public bool ForceReload { get; set; }

        bool ITransactionResult<bool>.Result => this.reload;

        protected override void DoProtocolOperation()
        {
            bool configured = false;
            this.Peripheral.fpgaConfigStatus(ref configured);
            this.reload = this.ForceReload || !configured;
        }
    }
}

using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Loads a firmware program into the SDP's memory (checked) unless the board already runs the version asked for.
    /// </summary>
    [ContextName(typeof(IFirmwareLoadHandler))]
    public class CsaFirmwareLoadHandler : CsaFirmwareCheckHandler, IFirmwareLoadHandler
    {
        private bool loaded;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public bool ForceReload { get; set; }

        bool ITransactionResult<bool>.Result => this.loaded;

        protected override void DoProtocolOperation()
        {
            if (!this.ForceReload && IsVersionMet(this.Peripheral, this.Version, true))
            {
                this.loaded = true;
                return;
            }

            this.Peripheral.programSdramChecked(this.FirmwarePath, true, out bool valid);
            this.loaded = valid;
        }
    }
}

/*
 * Gives firmware handlers a snapshot of the controller's firmware-match flag, copied when the
 * handler locks.
 */
using DortaTor.Csa;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;

namespace Hardware.IIOSupport.Protocol
{
    public abstract class FirmwareHandlerBase : IIOHandlerBase
    {
        protected bool IsFirmwareMatch { get; set; }
        protected override void OnLocked()
        {
            base.OnLocked();

            this.Controller.TryGetInterface(out IFirmwareInfoProvider fwProvider);

            // Without the provider, the flag keeps its previous value, which is false on a new
            // handler.
            if (fwProvider != null)
            {
                this.IsFirmwareMatch = fwProvider.IsFirmwareMatch;
            }
        }
    }
}

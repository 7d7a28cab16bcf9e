/*
 * Returns the controller's active IIO context as the transaction result, refreshing the
 * controller's system info first when RefreshContext is set.
 */
using DortaTor.Csa.Transactions;
using Hardware.IIOSupport.InfoClasses;

namespace Hardware.IIOSupport.Protocol
{
    [ContextName("GetIIOContextHandler")]
    public class GetIIOContextHandler : IIOHandlerBase, ITransactionResult<IIOContext>
    {
        public bool RefreshContext { get; set; }

        public IIOContext Result { get; private set; }

        protected override void DoProtocolOperation()
        {
            if (this.RefreshContext)
            {
                this.Controller.RefreshSystemInfo();
            }

            this.Result = this.ActiveContext;
        }
    }
}

/*
 * Reports, as the transaction's boolean result, whether the active IIO context counts as active
 * according to its CheckIsActive.
 */
using DortaTor.Csa;
using DortaTor.Csa.Transactions;

namespace Hardware.IIOSupport.Protocol
{
    [ContextName("PollDeviceHandler")]
    public class PollDeviceHandler : IIOHandlerBase, ITransactionResult<bool>
    {
        public bool Result { get; private set; }

        protected override void DoProtocolOperation()
        {
            this.Result = this.ActiveContext.CheckIsActive();
        }
    }
}

using DortaTor.Csa;
using DortaTor.Csa.Transactions;

namespace Hardware.IIOSupport.Protocol
{
    /// <summary>
    /// A class to handle updating a context's timeout
    /// </summary>
    [ContextName("SetTimeoutHandler")]
    public class SetTimeoutHandler : IIOHandlerBase
    {
        /// <summary>
        /// The value of the new timeout in milli-seconds
        /// </summary>
        [TransactionProperties]
        public uint TimeoutMs { get; set; }

        /// <summary>
        /// Set the context's timeout
        /// </summary>
        protected override void DoProtocolOperation()
        {
            // The timeout is forwarded in milliseconds; zero passes this check.
            TimeoutMs.AssertNotNull(nameof(TimeoutMs));
            // The new timeout applies to the active context, so later operations on it use this
            // value.
            ActiveContext.SetTimeout(TimeoutMs);
        }
    }
}

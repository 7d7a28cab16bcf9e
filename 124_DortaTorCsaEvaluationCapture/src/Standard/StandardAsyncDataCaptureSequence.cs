using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// A standard "asynchronous data capture" sequence.
    /// </summary>
    [ContextName("AsyncDataCapture")]
    [Transaction(IsScriptable = true, ScriptedName = "@AsyncDataCapture", HelpText = "Initiate a data capture and return immediately", UpdatesHardware = true, UpdatesSoftware = true)]
    public class StandardAsyncDataCaptureSequence : DeviceSequenceTransaction, ITransactionResult<string>, ISerializableResultTransaction
    {
        /// <summary>
        /// Gets the tag used to identify the data created as a result of this capture
        /// </summary>
        [TransactionProperties(IsScriptable = true, DefaultValue = "untagged", HelpText = "This tag is used to later identify any data produced as a result of this capture.")]
        public string Tag { get; set; } = "untagged";

        /// <summary>
        /// The actual tag utilized.
        /// </summary>
        private string actualTag = string.Empty;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public string Result
        {
            get
            {
                lock (LockObject)
                {
                    // The read is taken under LockObject so it is coordinated with other code that
                    // holds the same lock.
                    return this.actualTag;
                }
            }
        }

        /// <summary>
        /// Retrieves the result associated with last time the <see cref="Transaction.Invoke" /> method was called.
        /// </summary>
        /// <returns>An <see cref="IResponseItem"/>; <c>null</c> when no result is available.</returns>
        public IResponseItem GetResult()
        {
            lock (LockObject)
            {
                // Result takes LockObject again from inside this lock; the C# lock statement is
                // re-entrant on the same thread, so this does not deadlock.
                return new SingleValueResultItem(this.Result);
            }
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        protected override void DoLock(int milliTimeout)
        {
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        protected override void DoUnlock()
        {
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        protected override void DoInvoke()
        {
            // Context must be an IDataCaptureDevice, or this cast throws InvalidCastException.
            var device = (IDataCaptureDevice)Context;

            // The controller returns the tag it actually used, which may differ from the requested
            // Tag. Later waits or stops should use this returned value.
            this.actualTag = device.CaptureController.StartCapture(this.Tag);
        }
    }
}

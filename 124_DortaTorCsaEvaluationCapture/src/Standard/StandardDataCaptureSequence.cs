using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// A standard "one-off synchronous data capture" sequence.
    /// </summary>
    [ContextName("DataCapture")]
    [Transaction(IsScriptable = true, ScriptedName = "@DataCapture", HelpText = "Initiate a data capture and wait for its completion", UpdatesHardware = true, UpdatesSoftware = true)]
    public class StandardDataCaptureSequence : DeviceSequenceTransaction, ITransactionResult<string>, ISerializableResultTransaction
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
            var device = (IDataCaptureDevice)Context;

            this.actualTag = device.CaptureController.CaptureImmediate(this.Tag);
        }
    }
}

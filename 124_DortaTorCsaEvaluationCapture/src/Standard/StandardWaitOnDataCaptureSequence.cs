using System;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// A standard "wait for a data capture" sequence.
    /// </summary>
    [ContextName("WaitOnDataCapture")]
    [Transaction(IsScriptable = true, ScriptedName = "@WaitOnDataCapture", HelpText = "Wait for a pending Async Data Capture to complete (or fail)")]
    public class StandardWaitOnDataCaptureSequence : DeviceSequenceTransaction, ITransactionResult<bool>
    {
        /// <summary>
        /// Gets the time to wait.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "1000", HelpText = "The length of time to wait for the capture to complete.")]
        public int WaitTimeout { get; set; } = 1000;

        /// <summary>
        /// Gets the tag.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "untagged", HelpText = "This tag is used identify the capture to wait for.")]
        public string Tag { get; set; } = "untagged";

        /// <summary>
        /// Gets or sets whether to block or not.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "Block on the UI thread", DefaultValue = "true")]
        public bool Blocking { get; set; } = true;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public bool Result { get; private set; }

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
            var captureDevice = ((IDataCaptureDevice)this.Context);

            // The tag is read when the lambda runs, not when it is made, so the value in use at
            // invoke time is the one applied.
            Func<int, bool> block = (timeout) => captureDevice.CaptureController.WaitOnCapture(timeout, Tag);
            // When Blocking is true the wait runs directly on the calling thread. When it is false
            // the same wait goes through ExecuteUIBusyWait with the same timeout. Either way,
            // Result holds the wait's boolean outcome.
            Result = this.Blocking ? block(WaitTimeout) : block.ExecuteUIBusyWait(WaitTimeout);
        }
    }
}

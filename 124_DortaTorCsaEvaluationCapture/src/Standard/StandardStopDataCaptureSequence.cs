using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// A standard "stop a pending data capture" sequence
    /// </summary>
    [ContextName("StopDataCapture")]
    [Transaction(IsScriptable = true, ScriptedName = "@StopDataCapture", HelpText = "Stop a running Data Capture.", UpdatesHardware = true)]
    public class StandardStopDataCaptureSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// This tag is used to indicate the tag of the running capture to stop.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "untagged", HelpText = "This tag is used to identify the capture to stop.")]
        public string Tag { get; set; } = "untagged";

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
            // The tag picks which running capture to stop, and "untagged" is used when the script
            // gives none.
            device.CaptureController.StopCapture(this.Tag);
        }
    }
}

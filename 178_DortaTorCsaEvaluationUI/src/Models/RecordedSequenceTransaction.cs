using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.Models
{
    /// <summary>
    /// A device sequence recorded as a macro file: running it plays the macro on the sequence's device.
    /// The container hands out <see cref="RealRecordedSequenceTransaction"/> for it.
    /// </summary>
    public abstract class RecordedSequenceTransaction : DeviceSequenceTransaction
    {
        /// <summary>
        /// Gets or sets the macro file of the sequence (relative paths are taken from the device's plug-in folder).
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "", HelpText = "The macro file that holds the recorded sequence")]
        public string MacroPath { get; set; }
    }
}

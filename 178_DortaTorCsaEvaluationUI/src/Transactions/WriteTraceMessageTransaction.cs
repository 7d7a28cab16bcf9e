using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.Transactions
{
    /// <summary>
    /// Writes a line of the caller's text to the trace log (the log that the trace message tool tab and "Show Log" show).
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "WriteTraceMessage", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Writes a message to the trace log.")]
    public class WriteTraceMessageTransaction : Transaction
    {
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The message to write.")]
        public string TraceMessage { get; set; }

        protected override void DoInvoke()
        {
            TraceLogger.WriteLine(this.TraceMessage ?? string.Empty);
        }
    }
}

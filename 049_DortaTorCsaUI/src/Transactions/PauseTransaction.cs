namespace DortaTor.Csa.UI.Transactions
{
    using System.Threading;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// Waits a number of milliseconds, e.g. between the steps of a macro or a sequence.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "Pause", UpdatesHardware = false, UpdatesDevice = false, HelpText = "Waits the given number of milliseconds.")]
    public class PauseTransaction : Transaction
    {
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The time to wait in milliseconds.")]
        public int MilliSecondPause { get; set; }

        protected override void DoInvoke()
        {
            Thread.Sleep(this.MilliSecondPause);
        }
    }
}

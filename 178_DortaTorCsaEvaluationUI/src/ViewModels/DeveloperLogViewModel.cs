using System.Collections.ObjectModel;
using System.Windows.Data;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// View model of the developer log tool view: the last lines of the developer log, then every entry
    /// added while the view is open.
    /// </summary>
    public sealed class DeveloperLogViewModel : ViewModelBase
    {
        private const int LinesShown = 1000;
        private readonly object linesLock = new object();

        public DeveloperLogViewModel()
        {
            LogLines = new ObservableCollection<string>(DeveloperLog.GetLines(LinesShown));
            // Entries are written from any thread.
            BindingOperations.EnableCollectionSynchronization(LogLines, linesLock);
            DeveloperLog.LogEntryAdded += OnLogEntryAdded;
        }

        public ObservableCollection<string> LogLines { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DeveloperLog.LogEntryAdded -= OnLogEntryAdded;
            }

            base.Dispose(disposing);
        }

        private void OnLogEntryAdded(object sender, EventArgs<string> e)
        {
            lock (linesLock)
            {
                LogLines.Add(e.Data);
                if (LogLines.Count > LinesShown)
                {
                    LogLines.RemoveAt(0);
                }
            }
        }
    }
}

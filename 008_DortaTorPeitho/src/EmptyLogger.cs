namespace DortaTor.Peitho
{
    using System.Collections.Generic;

    /// <summary>
    /// A class that records no logs
    /// </summary>
    public class EmptyLogger : ILogger
    {
        /// <summary>
        /// Always empty, because entries are never stored.
        /// </summary>
        private readonly List<LogEntry> callLog = new List<LogEntry>();

        public IReadOnlyCollection<LogEntry> Log => this.callLog;

        public void RecordLogEntry(LogEntry logEntry)
        {
        }
    }
}

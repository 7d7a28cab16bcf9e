/*
 * Implements ILogger as a no-op: RecordLogEntry discards each entry, so Log always stays empty.
 */
using System.Collections.Generic;
using DortaTor.Peitho;

namespace DortaTor.EvalClient
{
    public class EmptyLogger : ILogger
    {
        private List<LogEntry> callLog = new List<LogEntry>();
        public IReadOnlyCollection<LogEntry> Log { get { return callLog; } }
        public void RecordLogEntry(LogEntry logEntry) { }
    }
}

/*
 * Appends every entry, keeping duplicates and call order. Logger falls back to this strategy when
 * given none.
 */
using System.Collections.Generic;
using DortaTor.Peitho;

namespace DortaTor.EvalClient
{
    public class LogAllCallsLoggingStrategy : ILoggingStrategy
    {
        public void RecordLogEntry(List<LogEntry> callLog, LogEntry newEntry)
        {
            callLog.Add(newEntry);
        }
    }
}

/*
 * Strategy deciding how a new entry is merged into a call log list.
 */
using System.Collections.Generic;
using DortaTor.Peitho;

namespace DortaTor.EvalClient
{
    public interface ILoggingStrategy
    {
        void RecordLogEntry(List<LogEntry> callLog, LogEntry newEntry);
    }
}

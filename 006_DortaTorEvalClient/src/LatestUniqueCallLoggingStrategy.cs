/*
 * Keeps one entry per distinct call. An equal earlier entry is removed and the new one appended,
 * so the list ends with the most recent use.
 */
using System.Collections.Generic;
using DortaTor.Peitho;

namespace DortaTor.EvalClient
{
    public class LatestUniqueCallLoggingStrategy : ILoggingStrategy
    {
        public void RecordLogEntry(List<LogEntry> callLog, LogEntry newEntry)
        {
            int oldEntryIndex = callLog.FindIndex(entry => newEntry.Equals(entry));
            if (-1 != oldEntryIndex) {
                callLog.RemoveAt(oldEntryIndex);
            }

            callLog.Add(newEntry);
        }
    }
}

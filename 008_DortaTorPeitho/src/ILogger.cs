/*
 * Records method-call log entries and exposes the entries recorded so far.
 */
namespace DortaTor.Peitho
{
    using System.Collections.Generic;

    public interface ILogger
    {
        void RecordLogEntry(LogEntry logEntry);

        IReadOnlyCollection<LogEntry> Log { get; }
    }
}

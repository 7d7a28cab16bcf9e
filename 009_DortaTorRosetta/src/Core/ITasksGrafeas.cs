using System;
using System.Collections.Generic;
using DortaTor.Peitho;

namespace DortaTor.Rosetta.Core
{
    /// <summary>
    /// Reads and stores a collection of LogEntries and a string (associated Log and Task)
    /// </summary>
    public interface ITasksGrafeas
    {
        /// <summary>
        /// Reads Logs and associated Tasks and writes it into a file
        /// </summary>
        /// <param name="logsWithTaskNames">Tuple of associated Task and Log</param>
        void ReadMultipleLogs(Tuple<string, IReadOnlyCollection<LogEntry>>[] logsWithTaskNames);
    }
}

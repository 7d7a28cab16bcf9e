using System.Collections.Generic;
using DortaTor.Peitho;

namespace DortaTor.Rosetta.Core
{
    /// <summary>
    /// Reads Log and stores it in a file(Grafeas provides instructions to write)
    /// </summary>
    public interface ILogGrafeas
    {
        /// <summary>
        /// Reads a single Log and writes it into a file
        /// </summary>
        /// <param name="log">List of LogEntry objects (Logs)</param>
        void ReadLog(IReadOnlyCollection<LogEntry> log);
    }
}

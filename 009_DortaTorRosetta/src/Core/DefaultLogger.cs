/*
 * Logger that appends every entry to an in-memory list in arrival order. It exposes a read-only
 * view that also reflects later additions.
 */
using System.Collections.Generic;

namespace DortaTor.Rosetta.Core {
    public class DefaultLogger : ILogger {
        private readonly List<ILogEntry> _log = new List<ILogEntry>();

        public IEnumerable<ILogEntry> Log => _log.AsReadOnly();

        public void RecordLogEntry(ILogEntry logEntry) {
            this._log.Add(logEntry);
        }
    }
}

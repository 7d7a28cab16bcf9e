using System.Collections.Generic;
using System.Linq;
using DortaTor.Peitho;

namespace DortaTor.Rosetta.Core {
    public class CodeTask : ICodeTask {
        public string Name { get; }

        public IReadOnlyCollection<ILogEntry> Procedure { get; }

        /// <summary>
        /// Copies the procedure at construction, so later changes to the source sequence do not
        /// affect the task.
        /// </summary>
        public CodeTask(string name, IEnumerable<ILogEntry> procedure) {
            this.Name = name;
            this.Procedure = procedure.ToList().AsReadOnly();
        }

        /// <summary>
        /// Takes a log as a client's logger keeps it; special entries stay as they are and each
        /// recorded call is wrapped until a grafeas resolves its method.
        /// </summary>
        public CodeTask(string name, IEnumerable<LogEntry> procedure)
            : this(name, procedure.Select(entry => entry as ILogEntry ?? new RecordedLogEntry(entry))) {
        }
    }
}

using System.Collections.Generic;
using System.Linq;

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
    }
}

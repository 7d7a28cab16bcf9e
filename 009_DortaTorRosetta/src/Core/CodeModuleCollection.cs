/*
 * Read-only list of code modules that writes each one into one shared directory, in list order.
 * Being a ReadOnlyCollection, it wraps the given list, so later changes to that list show through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DortaTor.Rosetta.Core {
    public class CodeModuleCollection<M> : ReadOnlyCollection<M>, ICodeModuleCollection where M: CodeModule {
        public CodeModuleCollection(List<M> list) : base(list) {
        }

        public virtual void WriteToFiles(string directory) {
            foreach (var codeModule in this) {
                codeModule.WriteToFile(directory);
            }
        }
    }
}

/*
 * Builds a collection of code modules of type M from a sequence of tasks.
 */
using System.Collections.Generic;

namespace DortaTor.Rosetta.Core
{

    public interface ITasksGrafeas<M>
        where M : CodeModule
    {

        CodeModuleCollection<M> BuildTaskModules(IEnumerable<ICodeTask> tasks);

    }

}

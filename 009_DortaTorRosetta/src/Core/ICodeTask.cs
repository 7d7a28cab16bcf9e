/*
 * A named task whose procedure is a read-only collection of log entries.
 */
using System.Collections.Generic;

namespace DortaTor.Rosetta.Core
{

    public interface ICodeTask
    {

        string Name { get; }

       IReadOnlyCollection<ILogEntry> Procedure { get; }

    }

}

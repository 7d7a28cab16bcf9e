/*
 * A macro exposes its commands as a read-only collection.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Interfaces
{
    public interface IMacro
    {
        IReadOnlyCollection<IMacroCommand> ReadOnlyIMacros { get; }
    }
}

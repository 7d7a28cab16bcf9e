/*
 * Describes one macro command: its command text, comment text and indicator, skip and breakpoint
 * flags, transaction name, context and parameters.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.CodeGeneration.Interfaces
{
    public interface IMacroCommand
    {
        bool IsComment { get; }
        string Comment { get; }
        string Command { get; }
        bool Skip { get; }
        bool Breakpoint { get; }
        string CommentIndicator { get; }
        string TransactionName { get; }
        string Context { get; }
        IEnumerable<IMacroParameter> Parameters { get; }
    }
}

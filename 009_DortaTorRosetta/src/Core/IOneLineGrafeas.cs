/*
 * Contract for building a ProcedureCallCodeBuilder from one log entry at a line index; one
 * overload also returns the helper function snippets it needs.
 */
using System.Collections.Generic;
using DortaTor.Rosetta.CodeBuilderTypes;

namespace DortaTor.Rosetta.Core
{

    public interface IOneLineGrafeas
    {
        ProcedureCallCodeBuilder BuildProcedureCall(ILogEntry logEntry, int lineIndex, string handleReturnValue = "");
        ProcedureCallCodeBuilder BuildProcedureCall(ILogEntry logEntry, int lineIndex, out IEnumerable<HelperFunctionCodeSnippet> necessaryHelperFunctions, string handleReturnValue = "");
    }

}

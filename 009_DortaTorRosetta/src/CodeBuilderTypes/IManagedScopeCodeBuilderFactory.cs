/*
 * Contract for scoping ProcedureCallCodeBuilder instances: scopes come back as IDisposable, and a
 * new builder can come through an out parameter.
 */
using System;

namespace DortaTor.Rosetta.CodeBuilderTypes
{

    public interface IManagedScopeCodeBuilderFactory
    {
        IDisposable CreateScope(ProcedureCallCodeBuilder currentBuilder);
        IDisposable CreateNewScopedProcedureCallCodeBuilder(out ProcedureCallCodeBuilder newBuilder);
        ProcedureCallCodeBuilder GetCurrentProcedureCallCodeBuilder();
    }

}

/*
 * Contract naming the variable for a method parameter, given the task, the invocation entry, the
 * object and an indexer.
 */
using System.Reflection;

namespace DortaTor.Rosetta.Core
{

    public interface IVariableNameProvider
    {

        string MethodParameterVariableName(ICodeTask task, IMethodInvocationLogEntry logEntry, ParameterInfo parameter, object obj, int indexer);

    }

}

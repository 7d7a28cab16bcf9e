/*
 * Contract for getting a root context object, turning a method invocation entry into a string
 * using named devices, and comparing context objects.
 */
using System.Collections.Generic;
using DortaTor.Rosetta.Grafoi;
using DortaTor.Rosetta.SpecialEntries;

namespace DortaTor.Rosetta.Core
{
    public interface IContextObjectProvider
    {

        object GetRootContextObject(object naiveExecutionContext);

        string ContextualizeMethod(ClientSideGrafeasBase grafeas, IMethodInvocationLogEntry logEntry, Dictionary<object, string> namedDevices);

        EqualityComparer<object> ContextObjectComparer { get; }

    }

}

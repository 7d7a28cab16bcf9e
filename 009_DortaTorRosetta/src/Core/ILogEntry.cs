using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using DortaTor.Rosetta.ArrayShapeDiscriminators;
using DortaTor.Rosetta.Grafoi;

namespace DortaTor.Rosetta.Core
{

    /// <summary>
    /// One entry of a recorded session: a call, a comment, a print, a pause or a prompt.
    /// </summary>
    public interface ILogEntry
    {
    }

    public interface ILogger
    {

        IEnumerable<ILogEntry> Log { get; }

        void RecordLogEntry(ILogEntry logEntry);

    }

    /// <summary>
    /// One recorded call, holding its argument values from before and after it ran.
    /// </summary>
    public interface IMethodInvocationLogEntry : ILogEntry
    {

        MethodInfo Method { get; }

        ReadOnlyDictionary<ParameterInfo, object> ArgumentsBefore { get; }

        ReadOnlyDictionary<ParameterInfo, object> ArgumentsAfter { get; }

        object ExecutionContext { get; }

    }

}

using System.Collections.Generic;
using DortaTor.EvalClient;
using DortaTor.Peitho;
using DortaTor.Rosetta.Grafoi;

namespace DortaTor.Rosetta.Core
{
    /// <summary>
    /// Names recorded calls by the device they belong to: a feature set's calls go to the nearest
    /// BaseDevice above it, and a context with no device above it stands for itself.
    /// </summary>
    public class DeviceContextObjectProvider : IContextObjectProvider
    {
        public object GetRootContextObject(object naiveExecutionContext)
        {
            var context = naiveExecutionContext as ExecutionContextBase;
            while (context != null && !(context is BaseDevice))
            {
                context = (context as ChildExecutionContext)?.ParentContext;
            }
            return context ?? naiveExecutionContext;
        }

        /// <summary>
        /// A call on a feature set goes through the device, e.g. "adc_0.Common.errors_clear".
        /// </summary>
        public string ContextualizeMethod(ClientSideGrafeasBase grafeas, IMethodInvocationLogEntry logEntry, Dictionary<object, string> namedDevices)
        {
            var device = grafeas.ContextObjectVariableName(logEntry.ExecutionContext, namedDevices);
            var featureSet = GetRootContextObject(logEntry.ExecutionContext) == logEntry.ExecutionContext ? "" : "." + logEntry.ExecutionContext.GetType().Name;
            return device + featureSet + "." + grafeas.GetMethodName(logEntry.Method);
        }

        public EqualityComparer<object> ContextObjectComparer { get; } = new GrafeasBase.TrivialContextObjectProvider.TrivialObjectComparer();
    }
}

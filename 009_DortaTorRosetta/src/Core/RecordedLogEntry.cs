using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using DortaTor.Peitho;

namespace DortaTor.Rosetta.Core {
    /// <summary>
    /// A call as a generated client's logger records it: the context it ran on, the numeric id of
    /// the method and the arguments. The grafeas turns it into a method invocation once it knows
    /// how method ids map to method names.
    /// </summary>
    public class RecordedLogEntry : ILogEntry {
        private IClientSideMethodNameProvider _resolvedWith;
        private RecordedMethodInvocationLogEntry _invocation;

        public RecordedLogEntry(LogEntry logEntry) {
            logEntry.AssertNotNull(nameof(logEntry));
            this.LogEntry = logEntry;
        }

        public LogEntry LogEntry { get; }

        /// <summary>
        /// The method is the one on the context's type that the provider names for the id; the
        /// result is kept, so every pass over the log sees the same entry.
        /// </summary>
        public RecordedMethodInvocationLogEntry ToMethodInvocation(IClientSideMethodNameProvider clientSideMethodNameProvider) {
            if (_invocation == null || _resolvedWith != clientSideMethodNameProvider) {
                var contextType = LogEntry.ExecutionContext.GetType();
                var method = ReflectionMethods.GetClientSideMethodInfo(contextType, clientSideMethodNameProvider.ClientSideMethodName(contextType, LogEntry.MethodId));
                _invocation = new RecordedMethodInvocationLogEntry(LogEntry, method);
                _resolvedWith = clientSideMethodNameProvider;
            }
            return _invocation;
        }
    }

    /// <summary>
    /// A recorded call with its method found. The logger keeps the arguments as they were after
    /// the call, so they stand for the values before it as well.
    /// </summary>
    public class RecordedMethodInvocationLogEntry : MethodInvocationLogEntry {
        public RecordedMethodInvocationLogEntry(LogEntry logEntry, MethodInfo method)
            : base(logEntry.ExecutionContext, method, Arguments(logEntry, method), Arguments(logEntry, method)) {
            this.MethodId = logEntry.MethodId;
        }

        public uint MethodId { get; }

        private static object[] Arguments(LogEntry logEntry, MethodInfo method) {
            var parameterCount = method.GetParameters().Length;
            if (logEntry.ParameterArray.Length != parameterCount)
                throw new ArgumentException($"The log entry holds {logEntry.ParameterArray.Length} arguments, but {method.Name} takes {parameterCount}.");
            return logEntry.ParameterArray.ToArray();
        }
    }
}

/*
 * Captures which context made a call, the method id and the arguments passed.
 */
using System;

namespace DortaTor.Peitho
{
    /// <summary>
    /// A record storing information about a method call for possible logging
    /// </summary>
    public class LogEntry
    {
        public ExecutionContextBase ExecutionContext { get; }
        public uint MethodId { get; }
        public object[] ParameterArray { get; }

        public LogEntry(ExecutionContextBase executionContext, uint methodId, params object[] parameterArray)
        {
            ExecutionContext = executionContext;
            MethodId = methodId;
            ParameterArray = parameterArray;
        }

        /// <summary>
        /// Ignores ParameterArray. It does not override object.Equals, so hash-based collections
        /// still compare entries by reference.
        /// </summary>
        public bool Equals(LogEntry other)
        {
            return ExecutionContext.Equals(other.ExecutionContext) && MethodId == other.MethodId;
        }
    }
}

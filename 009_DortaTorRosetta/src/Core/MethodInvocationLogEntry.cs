/*
 * Records one method call: the MethodInfo, the object it ran on, and the argument values before
 * and after the call, keyed by ParameterInfo. Changes made through ref or out parameters show up
 * as differing before and after values. One constructor takes ready dictionaries; the other pairs
 * positional arrays with the method's parameters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace DortaTor.Rosetta.Core {
    public class MethodInvocationLogEntry : IMethodInvocationLogEntry {
        public MethodInvocationLogEntry(object executionContext, MethodInfo method, ReadOnlyDictionary<ParameterInfo, object> argumentsBefore, ReadOnlyDictionary<ParameterInfo, object> argumentsAfter) {
            this.Method = method;
            this.ArgumentsBefore = argumentsBefore;
            this.ArgumentsAfter = argumentsAfter;
            this.ExecutionContext = executionContext;
        }

        public MethodInvocationLogEntry(object executionContext, MethodInfo method, object[] beforeArguments, object[] afterArguments) {
            this.Method = method;
            this.ExecutionContext = executionContext;

            var parameterInfoToBeforeArguments = new Dictionary<ParameterInfo, object>();
            var parameterInfoToAfterArguments = new Dictionary<ParameterInfo, object>();

            // Arrays pair with method.GetParameters() by index, so beforeArguments sets the count.
            // Neither array may be longer than the parameter list, and afterArguments must not be
            // shorter than beforeArguments, or indexing throws. E.g. M(int a, ref int b) with
            // before [1,2] and after [1,5] maps a to 1 and 1, and b to 2 and 5.
            for(var i = 0; i < beforeArguments.Length; i++) {
                parameterInfoToBeforeArguments.Add(method.GetParameters()[i], beforeArguments[i]);
                parameterInfoToAfterArguments.Add(method.GetParameters()[i], afterArguments[i]);
            }

            this.ArgumentsBefore = new ReadOnlyDictionary<ParameterInfo, object>(parameterInfoToBeforeArguments);
            this.ArgumentsAfter = new ReadOnlyDictionary<ParameterInfo, object>(parameterInfoToAfterArguments);
        }

        public MethodInfo Method { get; }

        public ReadOnlyDictionary<ParameterInfo, object> ArgumentsBefore { get; }

        public ReadOnlyDictionary<ParameterInfo, object> ArgumentsAfter { get; }

        public object ExecutionContext { get; }
    }
}

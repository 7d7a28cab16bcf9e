/*
 * Names generated variables by joining, with underscores, the parts that the VariableNameElements
 * flags select. The possible parts are the task name, the last underscore-separated piece of the
 * declaring type's name, the method name, the parameter name, the enum argument values and an
 * index. Selected parts always appear in that order. Enum values are shortened by removing the
 * segment prefix that all names of their enum type share.
 */
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.Grafoi;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DortaTor.Rosetta.VariableNameProviders
{
    public class ElementsVariableNameProvider : IVariableNameProvider
    {
        /// <summary>
        /// Components to use when naming variables.
        /// </summary>
        public VariableNameElements VariableNameElements { get; }

        public ElementsVariableNameProvider(VariableNameElements variableNameElements)
        {
            VariableNameElements = variableNameElements;
        }

        /// <summary>
        /// Builds a variable name by joining the selected name elements with
        /// underscores.
        /// </summary>
        /// <param name="task">Task being executed.</param>
        /// <param name="logEntry">Method log entry of the call.</param>
        /// <param name="parameter">Parameter the variable is passed to.</param>
        /// <param name="obj">Object to declare.</param>
        /// <param name="indexer">Index appended to the name when selected.</param>
        public string MethodParameterVariableName(ICodeTask task, IMethodInvocationLogEntry logEntry, ParameterInfo parameter, object obj, int indexer)
        {
            var elements = new List<string>();
            if (VariableNameElements.HasFlag(VariableNameElements.TaskName))
                elements.Add(task.Name);
            if (VariableNameElements.HasFlag(VariableNameElements.DeclaringTypeSuffix))
                elements.Add(logEntry.Method.DeclaringType.Name.Split('_').Last());
            if (VariableNameElements.HasFlag(VariableNameElements.MethodName))
                elements.Add(logEntry.Method.Name);
            if (VariableNameElements.HasFlag(VariableNameElements.ParameterName))
                elements.Add(parameter.Name ?? "error_code");
            // Each enum-typed argument adds one element, including ref and out parameters, because
            // the by-ref wrapper is removed before the check.
            if (VariableNameElements.HasFlag(VariableNameElements.EnumParameterValues))
                // only care about enum parameters
                elements.AddRange(logEntry.ArgumentsBefore
                        .Where(a => a.Key.ParameterTypeNotByRef()?.IsEnum == true)
                        .Select(a =>
                        {
                            var enumPrefix = LongestCommonPrefix(a.Key.ParameterTypeNotByRef());
                            // A flags combination prints as comma-separated names, and this joins
                            // them with underscores instead.
                            var enumValue = a.Value.ToString().Replace(", ", "_");
                            // Replace removes every occurrence of the prefix; for example, the
                            // prefix MODE_ turns MODE_FAST into FAST.
                            return string.IsNullOrWhiteSpace(enumPrefix) ? enumValue : enumValue.Replace(enumPrefix, "");
                        }));
            if (VariableNameElements.HasFlag(VariableNameElements.Indexer))
                elements.Add(indexer.ToString());

            return string.Join("_", elements);
        }

        private static string LongestCommonPrefix(System.Type enumType)
        {
            return LongestCommonPrefix(System.Enum.GetNames(enumType));
        }

        private static string LongestCommonPrefix(IEnumerable<string> strings)
        {
            string prefix = "";
            if (strings == null || !strings.Any())
                return prefix;

            var segments = strings.Select(a => a.Split('_')).ToList();
            // Whole segments of every name are compared with the first name's, stopping at the
            // first mismatch or when a name runs out. For example, COLOR_RED and COLOR_BLUE give
            // COLOR_. In a one-member enum every segment matches, so nothing is stripped.
            for (var ii = 0; segments.All(a => a.Length > ii) && segments.All(a => a[ii] == segments[0][ii]); ii++)
                prefix += segments[0][ii] + "_";
            return prefix;
        }
    }
}

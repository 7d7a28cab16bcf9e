/*
 * Flattens a log one level by replacing each higher-layer entry with its inner log, then filters
 * the result. The assembly overload keeps method invocations declared in the allowed assemblies
 * and every entry that is not a method invocation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DortaTor.Rosetta.SpecialEntries;

namespace DortaTor.Rosetta.Core {
    public static class ILogEntryExtensions {
        /// <summary>
        /// Only one level is expanded: a higher-layer entry inside an inner log passes through
        /// unexpanded and is then judged by the filter.
        /// </summary>
        public static IEnumerable<ILogEntry> FlattenAndFilter(this IEnumerable<ILogEntry> log, Func<ILogEntry, bool> allowEntry) =>
            log.SelectMany(l => l is HigherLayerLogEntry higherEntry ? higherEntry.InnerLog : new[] { l }).Where(allowEntry);

        public static IEnumerable<ILogEntry> FlattenAndFilter(this IEnumerable<ILogEntry> log, params Assembly[] allowedAssemblies) =>
            log.FlattenAndFilter(l => (l is IMethodInvocationLogEntry mie) ? allowedAssemblies.Contains(mie.Method.DeclaringType.Assembly) : true);
    }
}

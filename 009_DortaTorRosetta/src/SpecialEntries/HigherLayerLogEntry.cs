using DortaTor.Rosetta.Core;
using System.Collections.Generic;
using System.Reflection;

namespace DortaTor.Rosetta.SpecialEntries
{
    /// <summary>
    /// A LogEntry that represents a method invocation on a public device API
    /// method that is composed of further interactions with the device.
    /// </summary>
    public class HigherLayerLogEntry : MethodInvocationLogEntry
    {
        /// <summary>
        /// The inner log is kept as passed, not copied; a lazily evaluated sequence is enumerated
        /// again each time InnerLog is read.
        /// </summary>
        public HigherLayerLogEntry(object executionContext, MethodInfo method, IEnumerable<ILogEntry> innerLog, object[] beforeArguments, object[] afterArguments) :
            base(executionContext, method, beforeArguments, afterArguments)
        { InnerLog = innerLog; }

        /// <summary>
        /// Interactions with the device's API that composed this method. Since
        /// this is an inner log entry, these are interactions with the device
        /// APIs on the device's other layers.
        /// </summary>
        public IEnumerable<ILogEntry> InnerLog { get; }
    }
}

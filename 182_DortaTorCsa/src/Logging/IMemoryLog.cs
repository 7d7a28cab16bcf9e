using System;
using System.Collections.ObjectModel;

namespace DortaTor.Csa.Logging
{
    /// <summary>
    /// This interface is a shared interface for all targets that store the log entries in memory.
    /// </summary>
    public interface IMemoryLog
    {
        /// <summary>
        /// Gets the log entries.
        /// </summary>
        /// <value>The log entries.</value>
        ReadOnlyObservableCollection<String> LogEntries { get; }

        /// <summary>
        /// Gets or sets the capacity.
        /// </summary>
        /// <value>
        /// The capacity.
        /// </value>
        Int32 Capacity { get; set; }

        /// <summary>
        /// Truncates the log.
        /// </summary>
        void TruncateLog();

        /// <summary>
        /// Writes the specified line.
        /// </summary>
        /// <param name="line">The line.</param>
        void Write(String line);
    }
}

using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace DortaTor.Csa.Logging
{
    /// <summary>
    /// Class interface for monitoring and managing log file information.
    /// </summary>
    public interface ILogObserver
    {
        /// <summary>
        /// Event which is raised when there is a new log entry added.
        /// </summary>
        event EventHandler<EventArgs<string>> LogEntryAdded;

        /// <summary>
        /// Gets the file path to the log file.
        /// </summary>
        string LogPath { get; }

        /// <summary>
        /// Gets a specified number of lines from the beginning of the log file.
        /// </summary>
        /// <param name="lines">The number of lines to get.</param>
        /// <returns>Yields back a number of lines from the log file starting at the beginning.</returns>
        IEnumerable<string> GetLines(int lines);

        /// <summary>
        /// Clears the log file.
        /// </summary>
        void Clear();
    }
}

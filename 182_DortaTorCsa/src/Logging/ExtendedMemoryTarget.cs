using System.Collections.ObjectModel;
using DortaTor.Csa.UI;
using NLog;
using NLog.Targets;

namespace DortaTor.Csa.Logging
{
    /// <summary>
    /// This target stores log entries in memory with a nlog layout.
    /// </summary>
    [Target("ExtendedMemoryTarget")]
    internal sealed class ExtendedMemoryTarget : TargetWithLayout, IMemoryLog
    {
        /// <summary>
        /// The read only logentries object, allowing users of this class to have access to the log entires.
        /// </summary>
        private readonly ReadOnlyObservableCollection<string> readOnlyLogentries;

        /// <summary>
        /// THe log entries collection.
        /// </summary>
        private readonly UISafeFifoObservableCollection<string> logentries = new UISafeFifoObservableCollection<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedMemoryTarget"/> class.
        /// </summary>
        public ExtendedMemoryTarget()
        {
            // Capacity is forwarded to the bounded collection before the wrapper exists; once
            // full, the collection decides which entries are dropped.
            this.Capacity = 4096;
            this.Name = "ExtendedMemoryLog";
            // Renders each entry as date, time, level and message, e.g. "03/14/2024 09:05:07 Info>
            // Started"; colons in the time are escaped so the layout parser keeps them literal.
            this.Layout = "${date:format=MM/dd/yyyy HH\\:mm\\:ss} ${level}> ${message}";
            // The read-only wrapper is created once over the same collection, so callers see every
            // later add and clear without being able to modify the list themselves.
            this.readOnlyLogentries = new ReadOnlyObservableCollection<string>(this.logentries);
        }

        /// <summary>
        /// Gets the log entries.
        /// </summary>
        /// <value>
        /// The log entries.
        /// </value>
        public ReadOnlyObservableCollection<string> LogEntries
        {
            get { return this.readOnlyLogentries; }
        }

        /// <summary>
        /// Gets or sets the capacity.
        /// </summary>
        /// <value>
        /// The capacity.
        /// </value>
        public int Capacity
        {
            get { return this.logentries.Capacity; }
            set { this.logentries.Capacity = value; }
        }

        /// <summary>
        /// Truncates the log.
        /// </summary>
        public void TruncateLog()
        {
            this.logentries.Clear();
        }

        /// <summary>
        /// Writes the specified line.
        /// </summary>
        /// <param name="line">The line.</param>
        public void Write(string line)
        {
            // Lines are added through the UI-safe collection so a bound view can be updated from
            // the logging thread.
            this.logentries.Add(line);
        }

        /// <summary>
        /// Renders the specified log event with the layout and stores it.
        /// </summary>
        protected override void Write(LogEventInfo logEvent)
        {
            // Rendered events go through the same path as lines written directly, so both share
            // the capacity limit.
            this.Write(this.Layout.Render(logEvent));
        }
    }
}

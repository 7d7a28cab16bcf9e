using System;
using System.Diagnostics;
using System.Text;

namespace DortaTor.Csa.Utilities
{
    /// <summary>
    /// Uses <see cref="System.Diagnostics.Stopwatch"/> to capture the time
    /// of the using() block with a message of the given information.
    /// </summary>
    public class DisposableStopwatch : IDisposable
    {
        private readonly String message;
        private readonly String header;
        private readonly bool timeInMilliseconds;

        /// <summary>
        /// Initializes a new instance of <see cref="DisposableStopwatch"/>. 
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="message">The message.</param>
        /// <param name="timeInMilliseconds">if set to <c>true</c> [time in milliseconds].</param>
        public DisposableStopwatch(String header, String message = "", bool timeInMilliseconds = true)
        {
            this.header = header;
            this.message = message;
            this.timeInMilliseconds = timeInMilliseconds;
            this.Timer = new Stopwatch();
            // Timing starts in the constructor, so any work before the using block starts still
            // counts.
            this.Timer.Start();
        }
        
        /// <summary>
        /// Gets the <see cref="System.Diagnostics.Stopwatch"/> timer instance.
        /// You access this from inside the using block to get the current time.
        /// </summary>
        public Stopwatch Timer { get; }

        #region IDisposable Members

        /// <summary>
        /// When the time leaves the using() block, the <see cref="System.Diagnostics.Stopwatch"/> stops
        /// and writes out the captured information with <see cref="System.GC"/> finalization suppressed.
        /// </summary>
        public void Dispose()
        {
            this.Timer.Stop();

            // In milliseconds, 12.34567 ms prints as "12.346ms". Otherwise the TimeSpan default is
            // used, such as "00:00:00.0123456".
            var time = timeInMilliseconds
                ? String.Format("{0:0.###}ms", this.Timer.Elapsed.TotalMilliseconds)
                : this.Timer.Elapsed.ToString();
            
            StringBuilder sb = new StringBuilder();

            sb.Append(this.header);

            // With a null or empty message, the line is just "header - time".
            if (!String.IsNullOrEmpty(this.message))
            {
                sb.Append(" - ");
                sb.Append(this.message);
            }

            sb.Append(" - ");
            sb.Append(time);
                
            Trace.WriteLine(sb);

            // The class has no finalizer, so this call has no effect on this type.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}

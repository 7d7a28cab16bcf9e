namespace DortaTor.Csa.Remoting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using DortaTor.Csa.Remoting.Loader;

    /// <summary>
    /// Provides an implementation of IResponseItem that adds debugging information to the remote response.
    /// </summary>
    public class DebugResponseItem : IResponseItem
    {
        private readonly List<string> lines = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugResponseItem"/> class with no data.
        /// </summary>
        public DebugResponseItem()
        {
        }

        /// <summary>
        /// Gets a list of lines added to the debug output.
        /// </summary>
        public IEnumerable<string> Lines => this.lines.AsReadOnly();

        /// <summary>
        /// Adds a line to the debugging output which is sent back in the remoting response.
        /// </summary>
        /// <param name="line">String to add to the debug line.</param>
        public void AddLine(string line)
        {
            this.lines.Add("{0:HH:mm:ss.fff}: {1}".FormatCurrent(DateTime.Now, line));
        }

        /// <summary>
        /// Gets a text version of this data, useful when printing response output to a terminal.
        /// </summary>
        /// <returns>A human-readable string dump of the result.</returns>
        public string ToText()
        {
            var buffer = new StringBuilder(string.Empty);
            if (this.lines.Any())
            {
                buffer.AppendLine("Debugging information:");
                this.lines.ForEach(x => buffer.AppendLine(x));
            }

            return buffer.ToString();
        }

        /// <inheritdoc />
        public void JoinResponse(RemotingResponse response)
        {
            if (!this.lines.Any())
            {
                return;
            }

            var lines = this.Lines.Select(x => new DebugLine
            {
                Text = x
            }).ToArray();

            response.Debug = new DebugResponse
            {
                Line = lines
            };
        }
    }
}

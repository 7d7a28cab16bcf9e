using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DortaTor.Csa.IOSupport
{
    /// <summary>
    /// Splits written text into whole lines, writes each line with NewLine to the base stream, and
    /// raises LineAdded once per completed line.
    /// </summary>
    public class SafeNotifyingTextWriter : TextWriter
    {
        private Stream baseStream;
        private Encoding encoding;
        private StringBuilder currentLine = new StringBuilder();
        private Queue<string> linesQueue = new Queue<string>();
        /// <summary>
        /// "\r\n" is listed first so a Windows line ending splits as one break instead of two.
        /// </summary>
        private static readonly string[] NewLines = new[] { "\r\n", "\r", "\n" };

        public SafeNotifyingTextWriter(Stream stream, Encoding encoding)
        {
            baseStream = stream;
            this.encoding = encoding;
        }

        public event EventHandler<EventArgs<string>> LineAdded;

        public override Encoding Encoding => encoding;

        public override void Write(char value)
        {
            Write(new[] { value }, 0, 1);
        }

        public override void Write(char[] buffer)
        {
            buffer.AssertNotNull("buffer");
            Write(buffer, 0, buffer.Length);
        }

        public override void Write(char[] buffer, int index, int count)
        {
            Write(new string(buffer, index, count));
        }

        public override void Write(string value)
        {
            DoWrite(value, false);
        }

        public override void WriteLine(string value)
        {
            DoWrite(value, true);
        }

        public override void Flush()
        {
            lock (baseStream)
            {
                base.Flush();
                baseStream.Flush();
            }
        }

        /// <summary>
        /// Text after the last line break is held in currentLine until a later write completes it.
        /// For example, Write("ab") then WriteLine("c") emits the single line "abc".
        /// </summary>
        private void DoWrite(string value, bool forceTrailingNewLine)
        {
            // Split to lines
            value = value ?? string.Empty;
            var lines = value.Split(NewLines, StringSplitOptions.None);

            // If value does not end with a new line, and forceTrailingNewLine is false,
            // the last line should be always carried over as-is to the next DoWrite.
            bool addLastToBuffer = !forceTrailingNewLine &&
                !NewLines.Any(l => value.EndsWithOrdinal(l));

            // Queue the lines for the writer
            int lineCount = lines.Length;
            int index = 0;
            // Every line is terminated with this writer's NewLine, whatever break appeared in the
            // input.
            byte[] newLineBytes = encoding.GetBytes(NewLine); // Pre-cache for thread safety and perf

            lock (currentLine)
            {
                foreach (string line in lines)
                {
                    // A break ending the text closes the line before it; the empty element after it is not a line.
                    if (index == lineCount - 1 && !forceTrailingNewLine && !addLastToBuffer)
                        continue;

                    // Is this the last line and don't want to add the last to buffer?
                    if (index == lineCount - 1 && addLastToBuffer)
                    {
                        currentLine.Append(line);
                        continue; // Skip the loop
                    }

                    // Try to combine with existing data
                    string combinedLine = line;
                    if (currentLine.Length > 0)
                    {
                        currentLine.Append(line);
                        combinedLine = currentLine.ToString();
                        currentLine.Clear();
                    }

                    // Queue line for the writer
                    linesQueue.Enqueue(combinedLine);
                    // index counts only completed lines, which is enough for the last-line test
                    // because a carried-over fragment is always the final element.
                    index++;
                }
            }

            while (linesQueue.Count > 0)
            {
                string line;

                // Safely write to stream
                lock (baseStream)
                {
                    lock (currentLine)
                    {
                        if (linesQueue.Count == 0)
                            break;
                        line = linesQueue.Dequeue();
                    }

                    // Convert to binary
                    byte[] lineBytes = encoding.GetBytes(line);

                    baseStream.Write(lineBytes, 0, lineBytes.Length);
                    baseStream.Write(newLineBytes, 0, newLineBytes.Length);
                }

                // LineAdded is raised after the bytes are written, outside the stream lock.
                EventArgsExtensions.Raise(new EventArgs<string>(line), this, ref LineAdded);
            }
        }
    }
}

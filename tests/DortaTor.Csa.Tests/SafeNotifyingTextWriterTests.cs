/*
 * Checks that SafeNotifyingTextWriter writes text to its stream and raises LineAdded once for each
 * completed line, whether the newline comes inside a Write or from WriteLine.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using DortaTor.Csa.IOSupport;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class SafeNotifyingTextWriterTests
    {
        [Fact]
        public void EachLineIsWrittenAndAnnouncedOnce()
        {
            var stream = new MemoryStream();
            var lines = new List<string>();
            using (var writer = new SafeNotifyingTextWriter(stream, Encoding.ASCII) { NewLine = "\n" })
            {
                writer.LineAdded += (sender, e) => lines.Add(e.Data);

                writer.Write("first\n");
                writer.Write("second");
                writer.WriteLine();
                // WriteLine of null completes an empty line and announces an empty string, while
                // Write of null adds nothing. That yields three events and the stream text first,
                // second and an empty line.
                writer.WriteLine((string)null);
                writer.Write((string)null);

                Assert.Equal(new[] { "first", "second", "" }, lines);
                Assert.Equal("first\nsecond\n\n", Encoding.ASCII.GetString(stream.ToArray()));
            }
        }
    }
}

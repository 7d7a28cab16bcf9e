/*
 * Checks that ConcatenateWithNewLines skips parts that hold only whitespace and returns null when
 * no part has text.
 */
using Xunit;

namespace DortaTor.Csa.Tests
{
    public class StringExtensionsTests
    {
        [Fact]
        public void ConcatenateWithNewLinesIgnoresWhitespaceLines()
        {
            Assert.Equal("a" + System.Environment.NewLine + "b", "a".ConcatenateWithNewLines("  ", "b"));
            Assert.Null(" ".ConcatenateWithNewLines("\t"));
        }
    }
}

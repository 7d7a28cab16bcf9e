/*
 * Checks that a "->" inside the # comment of a macro line does not count as nesting: the line
 * stays at level 0, is not skipped, and keeps only its command part.
 */
using DortaTor.Csa.Evaluation.UI.Models;
using Xunit;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    public class MacroCommandTests
    {
        [Fact]
        public void AnArrowInTheCommentOfATopLevelLineLeavesItTopLevelAndPlayed()
        {
            var command = new MacroCommand("@Board.Dac: Foo(1); # moves the output 1 -> 2");

            Assert.Equal(0, command.Level);
            Assert.False(command.Skip);
            Assert.Equal("Foo(1);", command.PrefixedShortCommand);
        }
    }
}

using Boards.Tests;
using DortaTor.Csa.Evaluation.Boards;
using Xunit;

namespace AdcCaptureChips.Tests
{
    public class AD9689BoardTests
    {
        // BoardRepository builds the AD9689 boards of both speed grades from the plug-in, with their CheckState,
        // Reset and ProgramFpga sequences (no part holds an AD9689 chip, so they carry none).
        [Fact]
        public void BoardsOfBothSpeedGradesLoadWithTheirSequences()
        {
            var host = AdcHost.Load("Board.AD9689");
            foreach (var id in new[] { "AD9689-2000", "AD9689-2600" })
            {
                var board = ((BoardLoader)host.Repository.GetComponent(id)).Load();
                Assert.Empty(board.ChildDevices);
                foreach (var sequence in new[] { "@CheckState", "@Reset", "@ProgramFpga" })
                {
                    Assert.True(board.Sequences.TryGetSequence(sequence, out _), sequence);
                }
            }
        }
    }
}

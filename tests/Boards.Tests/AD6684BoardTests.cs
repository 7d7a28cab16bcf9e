using System.Linq;
using DortaTor.Csa.Evaluation.Chips;
using Xunit;

namespace Boards.Tests
{
    public class AD6684BoardTests
    {
        // BoardRepository builds the FMC board with the AD6684 chip and its Reset sequence. Reset first asks the
        // controller to reset (whether the firmware must be reloaded decides the loader's ForceReload); a controller
        // without that handler (the virtual one) is refused before anything is loaded or the chip is reset.
        [Fact]
        public void ResetNeedsTheControllerResetHandlerBeforeItLoadsAndResetsTheChip()
        {
            var host = BoardHost.Load("Chip.AD6684", "Board.AD6684");
            var board = host.Board("AD6684");
            Assert.Equal("AD6684", board.Children.OfType<ChipBase>().Single().Info.Name);

            var error = Assert.ThrowsAny<System.Exception>(() => BoardHost.Run(board, "Reset"));
            Assert.Contains("Could not execute firmware load handler", error.InnerException?.Message ?? error.Message);
        }
    }
}

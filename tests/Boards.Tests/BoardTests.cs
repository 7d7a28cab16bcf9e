using System.Linq;
using DortaTor.Csa.Evaluation.Chips;
using Xunit;

namespace Boards.Tests
{
    /// <summary>
    /// The boards that add nothing to BoardBase: each is installed from its plug-in folder with the plug-in of its
    /// chip, and BoardRepository builds it from its board XML with that chip.
    /// </summary>
    public class BoardTests
    {
        [Theory]
        [InlineData("Chip.AD5667R", "Board.AD5667R", "AD5667R", "EVAL-AD5667R")]
        [InlineData("Chip.AD5663R", "Board.AD5663R", "AD5663R", "EVAL-AD5663R")]
        public void BoardIsBuiltFromItsPluginWithTheChipOfItsChipPlugin(string chipPlugin, string boardPlugin, string part, string name)
        {
            var host = BoardHost.Load(chipPlugin, boardPlugin);

            var board = host.Board(part);

            Assert.Equal($"{boardPlugin}.{part}Board", board.GetType().FullName);
            Assert.Equal(name, board.Info.Name);
            var chip = Assert.Single(board.Children.OfType<ChipBase>());
            Assert.Equal($"{chipPlugin}.{part}Chip", chip.GetType().FullName);
            Assert.Same(board, chip.Parent);
        }
    }
}

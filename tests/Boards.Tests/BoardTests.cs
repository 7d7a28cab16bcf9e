using System.Linq;
using DortaTor.Csa.Evaluation.Chips;
using Xunit;

namespace Boards.Tests
{
    /// <summary>
    /// The boards that add nothing to BoardBase or ControllerBoardBase: each is installed from its plug-in folder
    /// (after the plug-in of its chip), and BoardRepository builds it from its board XML with that chip.
    /// </summary>
    public class BoardTests
    {
        [Theory]
        [InlineData("Chip.AD5667R", "Board.AD5667R", "AD5667R", "Board.AD5667R.AD5667RBoard", "EVAL-AD5667R", "Chip.AD5667R.AD5667RChip")]
        [InlineData("Chip.AD5663R", "Board.AD5663R", "AD5663R", "Board.AD5663R.AD5663RBoard", "EVAL-AD5663R", "Chip.AD5663R.AD5663RChip")]
        [InlineData(null, "Board.ADF4372", "ADF4372", "Board.ADF4372.ADF4372Board", "EV-ADF4372SD1Z", null)]
        [InlineData(null, "Board.AD9739A", "AD9739A", "Board.AD9739A.AD9739ABoard", "AD9739A-FMC-EBZ", null)]
        [InlineData(null, "Board.JalbeVo", "JalbeVoBoard", "Board.JalbeVo.JalbeVoBoard", "JalbeVo", null)]
        [InlineData(null, "Board.JalbeVo", "ADIIOZedBoard", "Board.JalbeVo.ADIIOZedBoard", "IIO ZedBoard", null)]
        public void BoardIsBuiltFromItsPluginWithTheChipOfItsChipPlugin(string chipPlugin, string boardPlugin, string id, string type, string name, string chipType)
        {
            var host = BoardHost.Load(new[] { chipPlugin, boardPlugin }.Where(p => p != null).ToArray());

            var board = host.Board(id);

            Assert.Equal(type, board.GetType().FullName);
            Assert.Equal(name, board.Info.Name);
            Assert.Equal(chipType == null ? new string[0] : new[] { chipType }, board.Children.OfType<ChipBase>().Select(c => c.GetType().FullName));
            Assert.All(board.Children.OfType<ChipBase>(), chip => Assert.Same(board, chip.Parent));
        }
    }
}

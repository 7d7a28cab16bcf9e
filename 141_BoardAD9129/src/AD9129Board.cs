/*
 * Board class that adds no members to ControllerBoardBase; its constructor only forwards the chip
 * factory.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;

namespace Board.AD9129
{
    public class AD9129Board : ControllerBoardBase
    {
        public AD9129Board(IChipFactory chipFactory)
            : base(chipFactory)
        {
        }

    }
}

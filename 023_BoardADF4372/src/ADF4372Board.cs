/*
 * Declares a board type that only forwards its chip factory to BoardBase.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;

namespace Board.ADF4372
{
    public class ADF4372Board : BoardBase
    {
        public ADF4372Board(IChipFactory chipFactory) : base(chipFactory)
        {
        }
    }
}

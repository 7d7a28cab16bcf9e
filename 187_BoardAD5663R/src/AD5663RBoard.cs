/*
 * Declares a board type that only forwards its chip factory to BoardBase.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;

namespace Board.AD5663R
{
    public class AD5663RBoard : BoardBase
    {
        public AD5663RBoard(IChipFactory chipFactory) : base(chipFactory)
        {
        }
    }
}

/*
 * Board type that adds no members, passing its chip factory straight to BoardBase.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;

namespace Board.AD5667R
{
    public class AD5667RBoard : BoardBase
    {
        public AD5667RBoard(IChipFactory chipFactory)
           : base(chipFactory)
        { }
    }
}

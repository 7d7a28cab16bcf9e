/*
 * Board class built on the general board base; its constructor adds nothing of its own and only
 * passes the chip factory to that base.
 */
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Boards;

namespace Board.AD9739A
{
    public class AD9739ABoard : BoardBase
    {
        //  Constructors ////////////////////////////////////////////////////////////////////////
        public AD9739ABoard(IChipFactory chipFactory) : base(chipFactory) { }
    }
}

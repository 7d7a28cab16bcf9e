/*
 * Declares the AD9142A board type, which adds no members and hands the chip factory to
 * ControllerBoardBase.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;

namespace Board.AD9142A
{
    public class AD9142ABoard : ControllerBoardBase
    {
        public AD9142ABoard(IChipFactory chipFactory) : base(chipFactory)
        {
        }
    }
}

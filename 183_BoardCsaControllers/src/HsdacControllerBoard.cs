/*
 * Declares a controller board that adds nothing of its own and only passes the chip factory to
 * ControllerBoardBase.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Device.Interfaces;

namespace Board.CsaControllers
{
    public class HsdacControllerBoard : ControllerBoardBase
    {
        public HsdacControllerBoard(IChipFactory chipFactory)
            : base(chipFactory)
        {
        }
    }
}

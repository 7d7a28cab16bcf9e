/*
 * Board class built on the controller-board base; its constructor only passes the chip factory to
 * that base.
 */
using System.Windows;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;

namespace Board.AD9739A
{
    public class AD9739ABoard : ControllerBoardBase
    {
        public AD9739ABoard(IChipFactory chipFactory) : base(chipFactory) { }
    }
}

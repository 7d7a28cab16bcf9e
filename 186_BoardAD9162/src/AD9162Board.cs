/*
 * Defines a board type that adds nothing to ControllerBoardBase; its one constructor passes the
 * chip factory straight to the base class.
 */
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Validation;

namespace Board.AD9162
{
    public class AD9162Board : ControllerBoardBase
    {
        public AD9162Board(IChipFactory chipFactory) : base(chipFactory) { }

    }
}

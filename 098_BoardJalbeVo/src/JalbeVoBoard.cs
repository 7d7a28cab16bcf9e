/*
 * Declares two controller board types that add no members of their own; each only passes its chip
 * factory to the base constructor.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;

namespace Board.JalbeVo
{
    public class ADIIOZedBoard : ControllerBoardBase
    {
        /// <summary>
        /// The body is empty, so any use of the chip factory is left to the base constructor.
        /// </summary>
        public ADIIOZedBoard(IChipFactory chipFactory) : base(chipFactory)
        {

        }
    }

    public class JalbeVoBoard : ControllerBoardBase
    {
        // Constructor
        public JalbeVoBoard(IChipFactory chipFactory) : base(chipFactory)
        {

        }
    }
}

/*
 * Declares a board class that adds nothing to BoardBase except a constructor.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;

namespace Board.AD9694
{
    public class AD9694EvalBoard : BoardBase
    {
        /// <summary>
        /// Passes the chip factory unchanged to the base constructor and does nothing else.
        /// </summary>
        public AD9694EvalBoard(IChipFactory chipFactory) : base(chipFactory)
        {

        }
    }
}

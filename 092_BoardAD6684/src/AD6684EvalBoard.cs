/*
 * Declares a board class that adds no members of its own; all behaviour comes from BoardBase.
 */
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa;
using DortaTor.Csa.Hardware.Protocol;

namespace Board.AD6684
{
    public class AD6684EvalBoard : BoardBase
    {
        /// <summary>
        /// The chip factory goes unchanged to the base constructor.
        /// </summary>
        public AD6684EvalBoard(IChipFactory chipFactory)
            : base(chipFactory)
        {

        }
    }
}

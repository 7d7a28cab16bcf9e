/*
 * Declares a board type that passes its chip factory to BoardBase and adds nothing else.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;


namespace Board.CsaControllers
{
    public class DacFmcAdapterBoard : BoardBase
    {
        public DacFmcAdapterBoard(IChipFactory factory)
            : base(factory)
        {
        }
    }
}

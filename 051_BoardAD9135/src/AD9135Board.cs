/*
 * Defines the AD9135 board as a controller board that passes its chip factory to the shared base
 * class.
 */
namespace Board.AD9135
{
    using DortaTor.Csa.Evaluation.Boards;
    using DortaTor.Csa.Evaluation.Chips;

    public class AD9135Board : ControllerBoardBase
    {
        public AD9135Board(IChipFactory chipFactory) : base(chipFactory)
        {
        }
    }
}

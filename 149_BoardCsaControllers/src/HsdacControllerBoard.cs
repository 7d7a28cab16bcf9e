/*
 * Declares a controller board that only hands its chip factory to ControllerBoardBase. It adds no
 * handler settings and no chip overrides of its own.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Devices.Sequences;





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

/*
 * Opens the memory map of the controller board's first chip, found by walking up from the AD9208
 * board to its evaluation subsystem, then down to the subsystem's first controller board and that
 * board's first chip. A missing subsystem, controller or chip ends the sequence without
 * navigating.
 */
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Transactions;

namespace Board.AD9208.Sequences
{
    /// <summary>
    /// API to show FPGA register map associated with the AD9208 chip
    /// </summary>
    [ContextName("NavToFpgaMemoryMap")]
    public class AD9208NavToFpgaMemoryMapSequence : DeviceSequenceTransaction
    {
        private AD9208Board board;

        protected override void DoInvoke()
        {
            board = Context as AD9208Board;
            
            // find fpga chip
            var system = board.FirstParentOfType<EvalSubsystem>();
            ChipBase chip = null;
            if (system != null)
            {
                // find controller board
                var controller = system.Children.OfType<ControllerBoardBase>().FirstOrDefault();
                if (controller != null)
                {
                    chip = controller.Children.OfType<ChipBase>().FirstOrDefault();
                    if (chip != null)
                    {
                        // nav to Fpga memory map
                        var memMapNavTrans = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();

                        // The navigation target is the first memory map among that chip's
                        // children, cast to IObjectNode so it can serve as the navigation
                        // transaction's context.
                        memMapNavTrans.Context = (IObjectNode)chip.Children.OfType<IMemoryMap>().FirstOrDefault();
                        
                        TransactionManager.ExecuteTransaction(memMapNavTrans);
                    }
                }
            }
        }
    }
}

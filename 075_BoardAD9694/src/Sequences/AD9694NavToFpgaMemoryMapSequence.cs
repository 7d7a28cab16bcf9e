/*
 * Opens the memory map of the FPGA controller. It walks up from the board to the enclosing
 * evaluation subsystem, takes the first controller board there and that board's first chip, and
 * then runs a navigation transaction whose context is the chip's first memory-map child. If the
 * subsystem, controller board or chip is not found, nothing is executed.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Transactions;
using System.Linq;

namespace Board.AD9694.Sequences
{
    /// <summary>
    /// Navigates to the memory map of the FPGA controller chip.
    /// </summary>
    [ContextName("NavToFpgaMemoryMap")]
    public class AD9694NavToFpgaMemoryMapSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Reassigned at the start of every run and read only within that run.
        /// </summary>
        AD9694Board board;

        /// <summary>
        /// Performs the sequence.
        /// </summary>
        protected override void DoInvoke()
        {
            board = Context as AD9694Board;
            var system = board.FirstParentOfType<EvalSubsystem>();
            ChipBase controller = null;
            if (system != null)
            {
                var ctrlBoard = system.Children.OfType<ControllerBoardBase>().FirstOrDefault();
                if (ctrlBoard != null)
                {
                    controller = ctrlBoard.Children.OfType<ChipBase>().FirstOrDefault();
                    if (controller != null)
                    {
                        var transaction = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                        transaction.Context = controller.Children.OfType<IMemoryMap>().FirstOrDefault() as DortaTor.Csa.Objects.IObjectNode;
                        TransactionManager.ExecuteTransaction(transaction);
                    }
                }
            }
        }
    }
}

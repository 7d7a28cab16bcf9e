/*
 * Opens the memory map of the other chip on the same controller board in the user interface,
 * finding that chip by walking up from the context chip to its evaluation subsystem and board. A
 * navigation transaction is created through the transaction broker, given the first memory-map
 * child as its context, and executed. If there is no subsystem, no board or no other chip, nothing
 * happens.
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

namespace Chip.AD9680.Sequences
{
    [ContextName("AD9680NavToFpgaMM")]
    public class AD9680NavToFpgaMMSequence : DeviceSequenceTransaction
    {
        ChipBase chip = null;

        protected override void DoInvoke()
        {
            chip = Context as ChipBase;
            var subsystem = chip.FirstParentOfType<EvalSubsystem>();
            ChipBase chipBase = null;
            if (subsystem != null)
            {
                var controllerBoard = subsystem.Children.OfType<ControllerBoardBase>().FirstOrDefault();
                if (controllerBoard != null)
                {
                    chipBase = controllerBoard.Children.OfType<ChipBase>().FirstOrDefault(f => f != chip);
                    if (chipBase != null)
                    {
                        var transaction = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                        transaction.Context = (IObjectNode)chipBase.Children.OfType<IMemoryMap>().FirstOrDefault();
                        TransactionManager.ExecuteTransaction(transaction);
                    }
                }
            }
        }
    }
}

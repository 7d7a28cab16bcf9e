/*
 * Moves the UI to the memory map of the other chip on this ADC's controller board. DoInvoke
 * locates the parent subsystem, its first controller board and the first ChipBase child of that
 * board that is not this chip. It then executes a NavigateToPathTransaction whose context is that
 * chip's first IMemoryMap child. When the subsystem, the board or the other chip is missing,
 * nothing is done.
 */
using System.Linq;
using System.ComponentModel.Composition;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
//BEGIN other custom usings
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.UI.Transactions;
using ADC.Helpers;
//END other custom usings


namespace Chip.AD9695.Sequences
{
    [ContextName("AD9695NavToFpgaMM")]
    public class AD9695NavToFpgaMMSequence : DeviceSequenceTransaction
    {
        private AdcChipBase chip;

        protected override void DoInvoke()
        {
            chip = Context as AdcChipBase;
            EvalSubsystem sub = chip.FirstParentOfType<EvalSubsystem>();
            ChipBase clock = null;

            if (sub != null)
            {
                var board = sub.Children.OfType<ControllerBoardBase>().FirstOrDefault();
                if (board != null)
                {
                    // As with the link status sequence, the order of Children decides which chip
                    // is chosen when there are several.
                    clock = board.Children.OfType<ChipBase>().FirstOrDefault(f => f != chip);

                    if (clock != null)
                    {
                        var gotoMmTrans = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                        // With no IMemoryMap child the context is null, and the navigation still
                        // executes.
                        gotoMmTrans.Context = clock.Children.OfType<IMemoryMap>().FirstOrDefault() as DortaTor.Csa.Objects.IObjectNode;
                        TransactionManager.ExecuteTransaction(gotoMmTrans);
                    }
                }
            }
        }
    }
}

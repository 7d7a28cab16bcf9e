/*
 * Moves the UI to the FPGA's memory map. From the chip it goes up to the enclosing EvalSubsystem,
 * takes its first EvalComponentBase child and picks the first ChipBase there other than this chip.
 * It then runs a NavigateToPathTransaction on that chip's first memory-map child. If the
 * subsystem, board or other chip is missing, the sequence ends without doing anything.
 */
using System.Linq;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.UI.Transactions;

namespace Chip.AD9694.Sequences
{
    [ContextName("AD9694NavToFpgaMM")]
    public class AD9694NavToFpgaMMSequence : DeviceSequenceTransaction
    {
        private AD9694CaptureChip chip;
        
        protected override void DoInvoke()
        {
            chip = Context as AD9694CaptureChip;

            var eval = chip.FirstParentOfType<EvalSubsystem>();
            ChipBase fpga = null;

            if (eval != null)
            {
                var evalBoardBase = eval.Children.OfType<EvalComponentBase>().FirstOrDefault();

                if (evalBoardBase != null)
                {
                    // Excluding the chip itself means the other chip on the same board is taken as
                    // the FPGA.
                    fpga = evalBoardBase.Children.OfType<ChipBase>().FirstOrDefault(f => f != chip);

                    if (fpga != null)
                    {
                        var fpgaNav = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                        // The context is null when that chip has no memory-map child.
                        fpgaNav.Context = (IObjectNode)fpga.Children.OfType<DortaTor.Csa.Evaluation.MemoryMap.IMemoryMap>().FirstOrDefault();
                        TransactionManager.ExecuteTransaction(fpgaNav);
                    }
                }
            }
        }
    }
}

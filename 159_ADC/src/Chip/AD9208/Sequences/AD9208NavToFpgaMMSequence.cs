/*
 * Navigates to the FPGA's memory map for the ADC chip this sequence runs on. It finds the FPGA the
 * same way the link status sequence does: the first chip other than this one on the first
 * controller board under the evaluation subsystem. It then takes that FPGA's first memory-map
 * child and executes a navigate-to-path transaction with that map as the context.
 */
using System.Linq;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.Evaluation.Control;
using ADC.Helpers;

namespace Chip.AD9208.Sequences
{
    [ContextName("AD9208NavToFpgaMM")]
    public class AD9208NavToFpgaMMSequence : DeviceSequenceTransaction
    {
        private AdcChipBase chip;

        public AD9208NavToFpgaMMSequence()
        {
        }

        protected override void DoInvoke()
        {
            chip = Context as AdcChipBase;

            // If the subsystem, the board or the FPGA is missing, the method ends without
            // navigating.
            var globalParent = chip.FirstParentOfType<EvalSubsystem>();
            ChipBase fpga = null;
            if (globalParent is not null)
            {
                var board = globalParent.Children.OfType<DortaTor.Csa.Evaluation.Boards.ControllerBoardBase>().FirstOrDefault();
                if (board is not null)
                {
                    fpga = board.Children.OfType<DortaTor.Csa.Evaluation.Chips.ChipBase>().FirstOrDefault(f => f != chip);
                    if (fpga is not null)
                    {
                        var fpgaMM = fpga.Children.OfType<DortaTor.Csa.Evaluation.MemoryMap.IMemoryMap>().FirstOrDefault();
                        // The transaction is created through the broker, and its Context is the
                        // node to navigate to. If the FPGA has no memory map, Context is set to
                        // null.
                        var navMM = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                        navMM.Context = fpgaMM as DortaTor.Csa.Objects.IObjectNode;
                        TransactionManager.ExecuteTransaction(navMM);
                    }
                }
            }
        }
    }
}

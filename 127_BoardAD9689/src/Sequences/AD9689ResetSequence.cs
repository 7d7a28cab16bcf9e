using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace Board.AD9689.Sequences
{
    /// <summary>
    /// Reset AD9689 Sequence
    /// </summary>
    [ContextName("Reset")]
    public class AD9689ResetSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Execute transaction
        /// </summary>
        protected override void DoInvoke()
        {
            // First enusre that the firmware signature is correct that is needed to allow a reset
            // to get to the state, so chip can be found/identified.  Find the ADC first
            ChipBase chip = this.Context.Children.OfType<ChipBase>().FirstOrDefault(c => c.Name == "AD9689");

            // Chip must be found first
            if (chip == null)
            {
                // The chip is matched by the exact name "AD9689"; any other name fails here before
                // anything is reset.
                throw new InvalidOperationException("Could not find the AD9689 chip to reset!");
            }

            ControllerBoardBase controller = this.Context.Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            if (controller != null)
            {
                // FPGA image provider requires firmware loading, and if found, then execute this sequence first
                ChipBase fpgaLoader = controller.Children.OfType<IFpgaImageProvider>().FirstOrDefault(f => f != chip) as ChipBase;
                if (fpgaLoader != null)
                {
                    DeviceSequenceTransaction loadTransaction;
                    fpgaLoader.Sequences.TryGetSequence(DeviceSequenceId.Reset, out loadTransaction);
                    if (loadTransaction != null)
                    {
                        // Bindings are off while the loader resets, so the chip does not react to
                        // intermediate state; they are enabled again even if the loader reset throws.
                        chip.DisableBindings();
                        try
                        {
                            TransactionManager.ExecuteTransaction(loadTransaction);
                        }
                        finally
                        {
                            chip.EnableBindings();
                        }
                    }
                }
            }

            // Now find the reset sequence
            DeviceSequenceTransaction resetSeq = null;
            // The chip's own reset runs after the loader step, so the firmware is in place when
            // the chip is reset.
            chip.Sequences.TryGetSequence(DeviceSequenceId.Reset, out resetSeq);

            if (resetSeq == null)
            {
                throw new InvalidOperationException("Reset Sequence for AD9689 chip could not be resolved!");
            }

            // Bindings are refreshed after the reset so the bound values reflect the new chip
            // state.
            TransactionManager.ExecuteTransaction(resetSeq);
            (chip as IBindableChip).RefreshBindings();
        }
    }
}

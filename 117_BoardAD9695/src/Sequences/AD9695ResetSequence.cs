/*
 * Resets the board's chip named AD9695 in two stages. First it runs the reset sequence of the
 * first FPGA image provider on the parent's controller board, if one exists. Then it runs the
 * chip's own reset sequence and refreshes the chip's bindings. A missing chip, or a missing reset
 * on the chip, throws. A missing controller, provider or provider reset only skips the first
 * stage.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;

namespace Board.AD9695.Sequences
{
    [ContextName("Reset")]
    public class AD9695ResetSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var chip = Context.Children.OfType<ChipBase>().FirstOrDefault(c => c.Name == "AD9695");

            if (chip == null)
            {
                throw new InvalidOperationException("Could not find the AD9695 chip to reset!");
            }

            var controller = Context.Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();

            if (controller != null)
            {
                // The cast with as gives null when the provider is not a ChipBase, which skips the
                // controller stage.
                var fpgaProvider = controller.Children.OfType<IFpgaImageProvider>().FirstOrDefault(f => f != chip) as ChipBase;

                if (fpgaProvider != null)
                {
                    fpgaProvider.Sequences.TryGetSequence(DeviceSequenceId.Reset, out var reset);
                    if (reset != null)
                    {
                        // Bindings are turned off while the controller chip resets so the reset
                        // does not spread through them; they are enabled again even if it throws.
                        chip.DisableBindings();
                        try
                        {
                            TransactionManager.ExecuteTransaction(reset);
                        }
                        finally
                        {
                            chip.EnableBindings();
                        }
                    }
                }
            }

            // find the ad9695 reset sequence
            DeviceSequenceTransaction ad9695Reset = null;
            chip.Sequences.TryGetSequence(DeviceSequenceId.Reset, out ad9695Reset);

            // The chip's own reset is mandatory, unlike the controller reset. After it runs, the
            // chip's bindings are refreshed through IBindableChip.
            if (ad9695Reset == null)
            {
                throw new InvalidOperationException("Reset Sequence for AD9695 chip could not be resolved!");
            }

            // reset and retore default values
            TransactionManager.ExecuteTransaction(ad9695Reset);
            (chip as IBindableChip).RefreshBindings();
        }
    }
}

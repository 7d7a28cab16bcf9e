/*
 * Resets the AD9208 chip on a board in a fixed order. The FPGA image is reprogrammed through
 * FpgaProgrammer when the context is a board. Then the RESET sequence of the FPGA chip on the
 * controller board runs, followed by the converter's own RESET sequence. Finally the converter's
 * bindings are refreshed.
 */
using System.Linq;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace Board.AD9208.Sequences
{
    /// <summary>
    /// Resets AD9208 chip
    /// </summary>
    [ContextName("Reset")]
    public class AD9208ResetSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            if (Context is BoardBase board)
            {
                FpgaProgrammer.Program(board);
            }

            // The chip is matched by the exact name "AD9208". If it is missing, the sequence
            // throws before any reset runs, although the FPGA has already been programmed by then.
            var chip = Context.Children.OfType<ChipBase>().FirstOrDefault(c => c.Name == "AD9208");
            if (chip == null)
            {
                throw new System.InvalidOperationException("Could not find the AD9208 chip to reset!");
            }

            // look for resetting fpga as well
            var controller = Context.Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            if (controller != null)
            {
                // The FPGA is the controller's first child that provides an FPGA image and is not
                // the converter chip itself. If it is not a ChipBase, the cast yields null and the
                // FPGA reset is skipped.
                var fpga = controller.Children.OfType<IFpgaImageProvider>().FirstOrDefault(f => f != chip) as ChipBase;

                // execute fpga's RESET before chip
                if (fpga != null)
                {
                    fpga.Sequences.TryGetSequence(DeviceSequenceId.RESET, out var fpgaReset);
                    // A missing FPGA RESET sequence is skipped silently, unlike the converter's
                    // own RESET sequence below, which throws.
                    if (fpgaReset != null)
                    {
                        // Bindings are disabled during the FPGA reset so the converter does not
                        // react to the FPGA's state changes. They are enabled again even if that
                        // reset throws.
                        chip.DisableBindings();

                        try
                        {
                            TransactionManager.ExecuteTransaction(fpgaReset);
                        }
                        finally
                        {
                            chip.EnableBindings();
                        }
                    }
                }
            }

            chip.Sequences.TryGetSequence(DeviceSequenceId.RESET, out var reset);
            if (reset == null)
            {
                throw new System.InvalidOperationException("Reset Sequence for AD9208 chip could not be resolved!");
            }

            // Bindings are refreshed only after the converter reset returns, so an exception from
            // that reset skips the refresh.
            TransactionManager.ExecuteTransaction(reset);

            (chip as IBindableChip).RefreshBindings();
        }
    }
}

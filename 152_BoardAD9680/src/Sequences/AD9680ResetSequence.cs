/*
 * Resets an AD9680-family board in a fixed order. It reloads the FPGA image, boots any separate
 * FPGA chip on the controller board, then runs the converter chip's own boot and reset sequences.
 * The FpgaReset handler's reload flag decides whether the FpgaLoad handler forces a fresh load. A
 * missing load handler, a failed FpgaReset call, a missing target chip, or a missing chip boot or
 * reset sequence raises InvalidOperationException. A missing controller board or FPGA chip only
 * skips that boot step.
 */
using System;
using System.Linq;

using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace Board.AD9680.Sequences
{
    [ContextName("Reset")]
    public class AD9680ResetSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            bool wasReloaded = false;
            var ret = Context.TryLookupHandler(StandardHandlerId.FpgaLoad, out ProtocolHandler fpgaLookupHandler);
            if (ret)
            {
                // Example: if the reset reports wasReloaded as true, ForceReload is set true on
                // the load handler on the next line.
                if (!Context.TryExecuteHandler(StandardHandlerId.FpgaReset, "ForceReload=False", null, out wasReloaded))
                {
                    throw new InvalidOperationException("Could not execute firmware load handler!");
                }
                fpgaLookupHandler.TryConfigure<IFirmwareLoadHandler>(fpgaImageLoader => fpgaImageLoader.ForceReload = wasReloaded);
                TransactionManager.ExecuteTransaction(fpgaLookupHandler);
            }
            else
            {
                throw new InvalidOperationException("Could not resolve FPGA handler to load FPGA image!");
            }
            // Takes the first child whose name matches any of the four supported parts.
            var chip = Context.Children.OfType<ChipBase>().FirstOrDefault(c => (c.Name == "AD9680") || (c.Name == "AD9234") || (c.Name == "AD6674") || (c.Name == "AD9690"));
            if (chip == null)
            {
                throw new InvalidOperationException("Could not find the chip to reset!");
            }
            var board = Context.Parent.Children.OfType<ControllerBoardBase>().FirstOrDefault();
            if (board != null)
            {
                // The target chip itself is excluded in case it also provides an FPGA image. The
                // cast yields null for a provider that is not a ChipBase.
                var fpgaChip = board.Children.OfType<IFpgaImageProvider>().FirstOrDefault(f => f != chip) as ChipBase;
                if (fpgaChip != null && fpgaChip.Sequences.TryGetSequence(DeviceSequenceId.Boot, out DeviceSequenceTransaction bootSeq))
                {
                    // Bindings on the target chip stay off during the FPGA boot. The finally block
                    // turns them back on even if the boot throws.
                    chip.DisableBindings();
                    try
                    {
                        TransactionManager.ExecuteTransaction(bootSeq);
                    }
                    finally
                    {
                        chip.EnableBindings();
                    }
                }
            }
            chip.Sequences.TryGetSequence(DeviceSequenceId.Boot, out DeviceSequenceTransaction prereq);
            chip.Sequences.TryGetSequence(DeviceSequenceId.Reset, out DeviceSequenceTransaction chipReset);

            // Both the boot and the reset sequence are required.
            if (prereq == null || chipReset == null)
            {
                throw new InvalidOperationException("Reset Sequence for AD9680 chip could not be resolved!");
            }

            TransactionManager.ExecuteTransaction(prereq);
            TransactionManager.ExecuteTransaction(chipReset);
        }
    }
}

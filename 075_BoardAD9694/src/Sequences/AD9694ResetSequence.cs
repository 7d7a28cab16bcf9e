/*
 * Resets an AD9694 board in two stages. First it reloads the FPGA image through the board's
 * image-load handler, then it runs the reset-chip sequence of the first device under the board. A
 * missing handler, device or sequence, or a failed memory-map reload handler, stops the sequence
 * with an InvalidOperationException. As a result, the chip reset never runs unless the firmware
 * step has completed.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;

namespace Board.AD9694.Sequences
{
    /// <summary>
    /// Reset the AD9694 Chip sequence.
    /// </summary>
    [ContextName("Reset")]
    public class AD9694ResetSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Performs the sequence.
        /// </summary>
        protected override void DoInvoke()
        {
            bool wasReloaded = false;

            if (Context.TryLookupHandler(StandardHandlerId.FpgaImageLoad, out ProtocolHandler handler))
            {
                // The reload handler's reported result, not the fixed text passed to it, becomes
                // the loader's ForceReload setting. It is applied through TryConfigure just before
                // the load handler executes.
                if (!Context.TryExecuteHandler(StandardHandlerId.FpgaMemoryMapReload, "ForceReload=False", null, out wasReloaded))
                {
                    throw new InvalidOperationException("Could not execute firmware load handler!");
                }
                handler.TryConfigure<IFirmwareLoadHandler>(
                    fpgaImageLoader =>
                    fpgaImageLoader.ForceReload = wasReloaded);
                TransactionManager.ExecuteTransaction(handler);
            }
            else
            {
                throw new InvalidOperationException("Could not resolve FPGA handler to load FPGA image!");
            }

            // The first child implementing IDevice is treated as the chip, so the order of the
            // children decides which device gets reset.
            var chip = Context.Children.OfType<IDevice>().FirstOrDefault();

            if (chip == null)
            {
                throw new InvalidOperationException("Could not find the AD9694 chip to reset!");
            }

            DeviceSequenceTransaction reset = null;
            chip.Sequences.TryGetSequence(DeviceSequenceId.ResetChip, out reset);

            if (reset == null)
            {
                throw new InvalidOperationException("Reset Sequence for AD9694 chip could not be resolved!");
            }

            TransactionManager.ExecuteTransaction(reset);
        }
    }
}

/*
 * Loads the FPGA image through the context's firmware load handler, then runs the reset sequence
 * of the first device under this context. The firmware step always comes first, so the chip is
 * reset only after the image is in place. Any handler, device or sequence that cannot be resolved
 * or executed stops the sequence with an InvalidOperationException.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace Board.AD6684.Sequences
{
    /// <summary> Reset Sequence: loads the FPGA image and then runs the reset sequence of the AD6684 chip residing on the connected evaluation board </summary>
    [ContextName("Reset")]
    public class AD6684ResetSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            // firmware load handler
            {
                // Starts false and is then set by the controller reset handler; its value decides
                // whether the firmware loader forces a reload.
                Boolean wasReloaded = false;
                ProtocolHandler loadFirmware;
                if (Context.TryLookupHandler(StandardHandlerId.FirmwareLoad, out loadFirmware))
                {
                    // The controller reset handler runs before the image load, with
                    // ForceReload=False passed as its argument.
                    if (!Context.TryExecuteHandler(StandardHandlerId.ResetController, "ForceReload=False", null, out wasReloaded))
                    {
                        throw new InvalidOperationException("Could not execute firmware load handler!");
                    }
                    // Passes the controller's reload result on as ForceReload before the loader is
                    // executed.
                    loadFirmware.TryConfigure<IFirmwareLoadHandler>(
                        fpgaImageLoader => { fpgaImageLoader.ForceReload = wasReloaded; });
                    TransactionManager.ExecuteTransaction(loadFirmware);
                }
                else
                {
                    throw new InvalidOperationException("Could not resolve FPGA handler to load FPGA image!");
                }
            }

            // Find AD6684 chip
            var ad6684Device = Context.Children.OfType<IDevice>().FirstOrDefault();
            // Only the first IDevice child is taken, and any other device children are ignored.
            if (ad6684Device == null)
            {
                throw new InvalidOperationException("Could not find the AD6684 chip to reset!");
            }

            // Find AD6684 Reset sequence and execute it
            DeviceSequenceTransaction resetSequence = null;
            // A missing sequence is detected by the null out value rather than by this call's
            // return value.
            ad6684Device.Sequences.TryGetSequence(DeviceSequenceId.Reset, out resetSequence);
            if (resetSequence == null)
            {
                throw new InvalidOperationException("Reset Sequence for AD6684 chip could not be resolved!");
            }
            TransactionManager.ExecuteTransaction(resetSequence);
        }
    }
}

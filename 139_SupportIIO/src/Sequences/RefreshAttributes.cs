/*
 * Refreshes an IIO capture chip's initialization wizard parameters. A non-chip context throws at
 * once. A failure in the refresh is logged with its message and rethrown as a generic exception
 * carrying only a fixed text.
 */
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using Support.IIO.Chips;
using System;

namespace Support.IIO.Sequences
{
    [ContextName("RefreshAttributes")]
    public class RefreshAttributes : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            IIOCaptureChip device = Context as IIOCaptureChip;
            if (device == null)
            {
                throw new Exception("Couldn't resolve the device as IIO Capture Chip");
            }

            try
            {
                device.RefreshInitializationWizardParameters();
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine("Failed to refresh wizard attributes" + e.Message);
                throw new Exception("Failed to refresh wizard attributes");
            }
        }
    }
}

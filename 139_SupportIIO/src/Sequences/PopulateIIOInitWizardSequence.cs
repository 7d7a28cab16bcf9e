/*
 * For an IIO capture chip context, starts the chip's initialization wizard population; any other
 * context throws InvalidOperationException before the call.
 */
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
using Support.IIO.Chips;
using System;

namespace Support.IIO.Sequences
{
    [ContextName("PopulateIIOInitWizardSequence")]
    public class PopulateIIOInitWizardSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var device = Context as IIOCaptureChip;
            if (device == null)
            {
                throw new InvalidOperationException("IIO Device not found");
            }
            device.PopulateInitializationWizardAsync();
        }
    }
}

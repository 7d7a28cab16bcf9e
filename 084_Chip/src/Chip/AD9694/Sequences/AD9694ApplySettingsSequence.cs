/*
 * Device sequence tagged with the ApplySettings context name that pushes the current settings to
 * hardware by calling WriteToChip on its chip context.
 */
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace Chip.AD9694.Sequences
{
    [ContextName("ApplySettings")]
    public sealed class AD9694ApplySettingsSequence : DeviceSequenceTransaction
    {
        public AD9694ApplySettingsSequence() : base(true)
        {
        }

        protected override void DoInvoke()
        {
            (Context as AD9694CaptureChip).WriteToChip();
        }
    }
}

/*
 * Defines a device sequence transaction whose invoke step only stores its Context, cast to
 * AdcChipBase, in the chip field. A context of any other type leaves the field null.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace Chip.AD9695.Sequences
{
    [ContextName("AD9695AnalogInputsSequence")]
    public class AD9695AnalogInputsSequence : DeviceSequenceTransaction
    {
        private ADC.Helpers.AdcChipBase chip;

        public AD9695AnalogInputsSequence()
        {

        }

        protected override void DoInvoke()
        {
            chip = Context as ADC.Helpers.AdcChipBase;
        }
    }
}

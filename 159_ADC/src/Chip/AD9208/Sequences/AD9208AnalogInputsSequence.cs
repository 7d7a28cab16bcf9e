/*
 * A sequence transaction that, when invoked, stores its context as an ADC chip.
 */
namespace Chip.AD9208.Sequences
{
    using System.Numerics;
    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.Sequences;
    using DortaTor.Csa.Transactions;
    using Chip.GenericFpga;

    /// <summary>
    /// Setup the AD9208's analog input configuration.
    /// </summary>
    [ContextName("AD9208AnalogInputsSequence")]
    public class AD9208AnalogInputsSequence : DeviceSequenceTransaction
    {
        private ADC.Helpers.AdcChipBase chip;

        /// <summary>Invokes this instance.</summary>
        protected override void DoInvoke()
        {
            // The as cast leaves chip null, rather than throwing, when the context is not an
            // AdcChipBase.
            this.chip = this.Context as ADC.Helpers.AdcChipBase;
        }
    }
}

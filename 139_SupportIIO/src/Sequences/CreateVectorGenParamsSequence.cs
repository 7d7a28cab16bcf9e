using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
using Support.IIO.Chips;

namespace Support.IIO.Sequences
{
    /// <summary>
    /// Creates the parameters that allow dynamic processing of an Analyzer that is targeted to <see cref="IIOCaptureChip"/> instance.
    /// This is intended to be used by Analyzers that need to generate IIO samples.
    /// </summary>
    [ContextName("CreateVectorGenParamsSequence")]
    public class CreateVectorGenParamsSequence : DeviceSequenceTransaction
    {
        /// <inheritdoc />
        protected override void DoInvoke()
        {
            // Other context types are ignored silently.
            if (this.Context is IIOCaptureChip deviceRegisterSupport)
            {
                deviceRegisterSupport.CreateVectorGenParameters();
            }
        }
    }
}

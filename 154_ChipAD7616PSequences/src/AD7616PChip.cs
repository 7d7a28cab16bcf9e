// Written from its callers (the AD7616P sequences): the AD7616 capture chip of the Chip.AD7616P plug-in, whose
// ConfigureChannels and PeriodicityCheck sequences are this part's.
using Chip.AD7616;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;

namespace Chip.AD7616P
{
    /// <summary>
    /// The AD7616 with the channels, sequencer and capture controller of <see cref="AD7616Chip"/>.
    /// </summary>
    public class AD7616PChip : AD7616Chip
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AD7616PChip"/> class.
        /// </summary>
        /// <param name="factory">The analyzer factory.</param>
        public AD7616PChip(IAnalyzerFactory factory)
            : base(factory)
        {
        }
    }

    /// <summary>
    /// The names of the AD7616P sequences that its sequences look up.
    /// </summary>
    public static class AD7616PSequenceIdEnumeration
    {
        /// <summary>
        /// The chip's reset sequence.
        /// </summary>
        public const string Reset = "Reset";
    }
}

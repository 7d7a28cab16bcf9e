namespace FFTAnalysis
{
    /// <summary>
    /// a frequency transformer that can account for
    /// a frequency multiplier and a mixer, which would
    /// be necessary before a real baseband conversion of
    /// a complex signal.
    /// </summary>
    public class MultiplyAndMixFrequencyTransformer : IFrequencyTransformer
    {
        private double multiplier { get; }
        private double postMix { get; }

        public MultiplyAndMixFrequencyTransformer(double _multiplier, double _postMix)
        {
            multiplier = _multiplier;
            postMix = _postMix;
        }

        /// <summary>
        /// Forward mapping f·multiplier + postMix; with multiplier 2 and postMix 10, a tone at 100
        /// maps to 210.
        /// </summary>
        public double Transform(double frequency)
        {
            return frequency * multiplier + postMix;
        }

        public double InverseTransform(double transformedFrequency)
        {
            // Undoes Transform: (210 - 10) / 2 gives back 100. A zero multiplier divides by zero.
            return (transformedFrequency - postMix) / multiplier;
        }
    }
}

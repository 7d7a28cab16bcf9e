namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// This is the mixing type used for most single tone converters, up and down.
    /// If you understand FFT bins on a conceptual level, HARMONICS W/ MIXING works about how you would think it should, except
    /// <list>
    /// <item>- Instead of mixing at an integer multiple of the fundamental, you mix at an exact multiple of the fundamental</item>
    /// <item>- If you for some reason define negative harmonics and fundamentals, they will be subtracted instead of added to the DC Tone</item>
    /// </list>
    /// </summary>
    public class MultiplyAndMixFrequencyTransformer : IFrequencyTransformer
    {
        private double multiplier { get; }
        private double postMix { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_multiplier">The desired multiplier of the input frequency to calculate the output frequency</param>
        /// <param name="_postMix">The desired mixing frequency!</param>
        public MultiplyAndMixFrequencyTransformer(double _multiplier, double _postMix)
        {
            multiplier = _multiplier;
            postMix = _postMix;
        }

        /// <summary>
        /// Returns frequency * multiplier + postMix
        /// </summary>
        public double Transform(double frequency)
        {
            // Example: with multiplier 2 and postMix 100, an input of 30 maps to 160.
            return frequency * multiplier + postMix;
        }

        /// <summary>
        /// Returns (transformedFrequency - postMix)/multiplier, where postMix and multiplier are the values passed into the constructor
        /// </summary>
        public double InverseTransform(double transformedFrequency)
        {
            // Undoes Transform: 160 maps back to 30 with the same settings. A multiplier of 0
            // makes this divide by zero.
            return (transformedFrequency - postMix) / multiplier;
        }
    }
}

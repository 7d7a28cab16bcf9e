namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// This FundamentalToneProvider returns an array that the user explicitly provides as fundamentals.
    /// </summary>
    public class FixedFundamentalTonesProvider : IFundamentalTonesProvider
    {
        private double[] fundamentalTones { get; set; }

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="fundamentalTones">What you want the spur provider to return when it's time to provide fundamental tones.</param>
        public FixedFundamentalTonesProvider(double[] fundamentalTones)
        {
            this.fundamentalTones = fundamentalTones;
        }

        /// <summary>
        /// Simply returns what you supplied in the constructor.
        /// </summary>
        /// <param name="fftAnalysis">The fft analysis to work on.</param>
        /// <returns>The input you gave, as fundamental tones.</returns>
        public double[] GetFundamentalTones(IFFTAnalysisWrapper fftAnalysis)
        {
            // Returns a copy, so a caller changing the result does not alter the tones used by
            // later calls.
            return fundamentalTones.Clone() as double[];
        }
    }
}

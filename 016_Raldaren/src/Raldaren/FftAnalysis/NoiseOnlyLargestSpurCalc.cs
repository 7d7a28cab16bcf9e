namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// returns the largest bin within a FFT that has no spurs. Largest "other" is a misnomer because if the FFT has no fundamentals, there are no "others."
    /// </summary>
    public class NoiseOnlyLargestSpurCalc<T> : ILargestSpurCalc<T> where T : IFFTAnalysisWrapper
    {
        /// <summary>
        /// Find the largest spur in a spec FFT, which is by definition the largest "other"
        /// </summary>
        /// <param name="fftAnalysis">The object to work on</param>
        /// <returns>The largest bin in a FFT.</returns>
        public Spur Calculate(T fftAnalysis)
        {
            // Make an array of all bins on the spectrum of all known spurs
            var exceptions = new ISpur[1];
            // Only the DC band is excluded. The tallest remaining bin is returned as a spur of
            // type None at that bin's frequency.
            exceptions[0] = fftAnalysis.DCSpur;

            // Put value of largest unknown bin in lValue
            int lValue = SpectralAnalysis.IndexOfMaxExcept(fftAnalysis, exceptions);

            // turn this index into an actual spur
            return new Spur(fftAnalysis, fftAnalysis.BinLocationToFrequency(lValue), "Largest Spur", SpurTypes.None);
        }
    }
}

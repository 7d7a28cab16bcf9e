namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// Returns the spur in a IHasSpurs-based FFT that has the greatest amplitude that is not the DC spur or any of the fundamental tones
    /// </summary>
    public class WorstOtherCalc<T> where T : IHasSpurs
    {
        #region IPerformanceSpecCalculator Members

        /// <summary>
        /// The label of this calculation
        /// </summary>
        public string Label => "Worst Other";

        /// <summary>
        /// This is a window-dressed version of IndexOfMax which rejects (silences, really) known spur values
        /// </summary>
        /// <param name="fftAnalysis">The object to work on</param>
        /// <returns>The worst other.</returns>
        public Spur Calculate(T fftAnalysis)
        {
            // Every known band is excluded, including DC and the fundamentals. The peak is then
            // wrapped as a spur of type None.
            int maxBin = SpectralAnalysis.IndexOfMaxExcept(fftAnalysis, fftAnalysis.SpursWithoutAmplitudes);

            // Return the resulting spur
            return new Spur(fftAnalysis, fftAnalysis.BinLocationToFrequency(maxBin), "Worst Other", SpurTypes.None);
        }

        #endregion
    }
}

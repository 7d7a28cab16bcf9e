namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// calculates THD by taking the sum of all non-fundamental raw amplitudes
    /// </summary>
    public class BasicTHDCalc<T> : IPerformanceSpecCalc<T> where T : IHasSpurs
    {
        #region IPerformanceSpecCalculator Members

        /// <summary>
        /// The label of this calculation
        /// </summary>
        public string Label => "Total Harmonic Distortion";

        /// <summary>
        /// Calculate the total harmonic distortion by taking the sum of all raw amplitudes at spurs that don't identify as fundamentals
        /// </summary>
        /// <param name="fftAnalysis">The object to do the calculation on.</param>
        /// <returns>The total harmonic distortion as a raw amplitude.</returns>
        public double Calculate(T fftAnalysis)
        {
            double returnValue = 0.0;

            foreach (Spur spur in fftAnalysis.Spurs)
            {
                // Skips fundamentals and any spur whose frequency equals the DC frequency exactly
                // (an exact double comparison). The foreach casts each ISpur to Spur, so any other
                // implementation throws InvalidCastException.
                if (SpurTypes.Fundamental != spur.Type && fftAnalysis.DCFrequency != spur.Frequency)
                    returnValue += spur.AmplitudeRaw;
            }

            return returnValue;
        }

        #endregion
    }
}

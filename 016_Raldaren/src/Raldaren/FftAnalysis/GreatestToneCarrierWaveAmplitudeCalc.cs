namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// Looks for the max amplitude among the fundamentals
    /// </summary>
    public class GreatestToneCarrierWaveAmplitudeCalc : IPerformanceSpecCalc<IHasSpurs>
    {
        #region IPerformanceSpecCalculator Members

        /// <summary>
        /// The label of this calculation
        /// </summary>
        public string Label => "Carrier Wave Amplitude (Raw)";

        /// <summary>
        /// Does the calculation
        /// </summary>
        public double Calculate(IHasSpurs fftAnalysis)
        {
            double retValue = 0.0;
            foreach (var fundamental in fftAnalysis.Fundamentals)
            {
                // Starting at 0 means no fundamentals gives 0, and a non-positive amplitude is
                // never selected.
                if (fftAnalysis.CalculateSpurAmplitude(fundamental) > retValue)
                    retValue = fftAnalysis.CalculateSpurAmplitude(fundamental);
            }

            return retValue;
        }

        #endregion
    }
}

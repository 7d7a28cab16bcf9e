namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// Defines the Carrier Wave Amplitude as the smallest amplitude among the frequencies defined as fundamentals.
    /// </summary>
    public class LeastToneCarrierWaveAmplitudeCalc : IPerformanceSpecCalc<IHasSpurs>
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
            // No fundamentals leaves double.MaxValue as the result.
            double retValue = double.MaxValue;
            foreach (var fundamental in fftAnalysis.Fundamentals)
            {
                if (fftAnalysis.CalculateSpurAmplitude(fundamental) < retValue)
                    retValue = fftAnalysis.CalculateSpurAmplitude(fundamental);
            }

            return retValue;
        }

        #endregion
    }
}

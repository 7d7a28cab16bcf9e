namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// Defines a "carrier wave" by taking the sum of all the frquencies identified as "fundamentals"
    /// </summary>
    public class NToneCarrierWaveAmplitudeCalc : IPerformanceSpecCalc<IHasSpurs>
    {
        #region IPerformanceSpecCalculator Members

        /// <summary>
        /// The label of this calculation
        /// </summary>
        public string Label => "Carrier Wave Amplitude (Raw)";

        /// <summary>
        /// Does the calculation
        /// </summary>
        /// <param name="fftAnalysis">The object on which to perform the calculation. Needs to be lowest common denominator of all "Has X" objects</param>
        /// <returns>The carrier wave amplitude</returns>
        public double Calculate(IHasSpurs fftAnalysis)
        {
            double retValue = 0.0;

            // Adds the amplitudes of all fundamentals; no fundamentals gives 0.
            foreach (var fundamental in fftAnalysis.Fundamentals)
                retValue += fftAnalysis.CalculateSpurAmplitude(fundamental);

            return retValue;
        }

        #endregion
    }
}

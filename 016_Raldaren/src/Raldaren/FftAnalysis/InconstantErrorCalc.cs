namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// Calculates the amplitude of all the inconstant error. Inconstant error consists of distortion (obviously), but also
    /// intermodulation noise, "alias noise" caused by replication of the input spectrum around alias points, phase noise, thermal noise, et cetera
    /// </summary>
    public class InconstantErrorCalc<T> : IPerformanceSpecCalc<T> where T : IHasKnownCarrierWave
    {
        #region IPerformanceSpecCalculator Members

        /// <summary>
        /// The label of this calculation
        /// </summary>
        public string Label => "Inconstant Error";

        /// <summary>
        /// Simply calculate the sum of all bins' raw amplitudes, minus the carrier wave amplitude, which is the power that is always there 
        /// when the same input frequencies are used.
        /// </summary>
        /// <param name="fftAnalysis">The object which to perform the calculation on</param>
        /// <returns>The inconstant error</returns>
        public double Calculate(T fftAnalysis)
        {
            // The DC band is silenced only while bins are summed, and it is restored before
            // returning. Any new exit between those two calls would leave the spectrum altered.
            double retValue = 0.0;

            // silence DC bin
            var tempBins = SpectralAnalysis.SilenceBins(new ISpur[] { fftAnalysis.DCSpur }, fftAnalysis.AmplitudeSpectrum);

            // add all bin amplitudes up
            foreach (var bin in fftAnalysis.SpectrumIterator)
            {
                retValue += fftAnalysis.GetBinValue(bin);
            }

            // restore DC bin
            SpectralAnalysis.RestoreBins(tempBins, fftAnalysis.AmplitudeSpectrum);

            // subtract carrier wave power
            retValue -= fftAnalysis.CarrierWaveAmplitudeRaw;

            return retValue;
        }

        #endregion
    }
}

namespace FFTAnalysis
{
    /// <summary>
    /// This is a point source calculator in the performance specification library.
    /// <see cref="IPerformanceSpecCalc{T}">IPerformanceSpecCalc</see>
    /// </summary>
    /// <typeparam name="T">The noise concept of the calculation</typeparam>
    public class InconstantErrorCalc<T> : IPerformanceSpecCalc<T> where T : IHasKnownCarrierWave
    {
        /// <inheritdoc/>
        public string Label { get { return "Inconstant Error"; } }

        /// <inheritdoc/>
        public double Calculate(T fftAnalysis)
        {
            // The clone is mutated below, so the shared spectrum is not altered.
            double[] amplitudeSpectrumClone = fftAnalysis.PerformanceIntensiveAmplitudeSpectrumClone;
            // DC bins are zeroed first so DC energy never counts toward the error.
            SpectralAnalysis.SilenceBins(amplitudeSpectrumClone, fftAnalysis.DCSpur.LeftBin, fftAnalysis.DCSpur.RightBin);

            double inconstantError = 0.0;
            // Sums every analysed bin, then removes the carrier, leaving everything that is not
            // carrier or DC, e.g. bins totalling 1.05 with a carrier of 1.0 give 0.05.
            foreach (int spectrumBin in fftAnalysis.SpectrumIterator)
            {
                inconstantError += amplitudeSpectrumClone[spectrumBin];
            }
            inconstantError -= fftAnalysis.CarrierWaveAmplitudeRaw;
            return inconstantError;
        }
    }
}

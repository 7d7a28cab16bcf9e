namespace FFTAnalysis
{
    /// <summary>
    /// This is a point source calculator in the performance specification library.
    /// <see cref="IPerformanceSpecCalc{T}">IPerformanceSpecCalc</see>
    /// </summary>
    /// <typeparam name="T">The noise concept of the calculation</typeparam>
    public class WorstOtherCalc<T> where T : IHasSpurs
    {
        /// <inheritdoc/>
        public string Label { get { return "Worst Other"; } }

        /// <inheritdoc/>
        public Spur Calculate(T fftAnalysis)
        {
            //clone the performance intensive amplitude spectrum
            double[] amplitudeSpectrumClone = fftAnalysis.PerformanceIntensiveAmplitudeSpectrumClone;

            //silence the DC bins, we're not interested in DC
            SpectralAnalysis.SilenceBins(amplitudeSpectrumClone, fftAnalysis.DCSpur.LeftBin, fftAnalysis.DCSpur.RightBin);

            // silence everything that's not a spur.
            foreach (ISpur spur in fftAnalysis.SpursWithoutAmplitudes)
            {
                // Every known spur cone, fundamentals included, is zeroed so the maximum below can
                // only land outside all expected bands.
                int lowerAmplitudeSilence;
                int upperAmplitudeSilence;
                fftAnalysis.CalculateSpurAmplitudeCone(spur, out lowerAmplitudeSilence, out upperAmplitudeSilence);
                SpectralAnalysis.SilenceBins(amplitudeSpectrumClone, lowerAmplitudeSilence, upperAmplitudeSilence);
            }

            //the worst other is the biggest thing we have left.
            // identify which bin index it's at
            int worstOtherIndex = SpectralAnalysis.IndexOfMaxValue(amplitudeSpectrumClone, fftAnalysis.SpectrumIterator);
            //and create a Spur that encapsulates that index in the spectrum amplitude to calculate
            // as the WorstOther
            return new Spur(fftAnalysis, fftAnalysis.BinLocationToFrequency(worstOtherIndex), "Worst Other");
        }
    }
}

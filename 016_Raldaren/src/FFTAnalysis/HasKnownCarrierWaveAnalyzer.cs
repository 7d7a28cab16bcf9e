using FFTAnalysis.Interfaces;

namespace FFTAnalysis
{
    /// <summary>
    /// An abstract representation of a FFT analysis.
    /// This works with things that have a known carrier wave.
    /// </summary>
    /// <remarks>
    /// In the case that it's not known, it's still sometimes useful to use this
    /// class because it allows us to share interface and properties
    /// with all the cases where the carrier wave is known,
    /// even when there's lots of carrier waves, like a
    /// two tone analysis with modulation.
    /// </remarks>
    internal class HasKnownCarrierWaveAnalyzer<T> where T : IHasKnownCarrierWave
    {
        /// <summary>
        /// walk back up the aggregation chain until you get to the actual root 
        /// of the analysis object
        /// </summary>
        private T HasKnownCarrierWaveInstance { get; }

        /// <summary>
        /// With multiple extender interfaces, the number of interface implementations required
        /// becomes staggering. It's simpler just to do a bunch of aggregation with composition and then
        /// explicitly implement the interfaces. That's what HasKnownCarrierWaveAnalyzer is.
        /// </summary>
        /// <param name="hasKnownCarrierWaveInstance"> walk back up the aggregation chain until you get to the actual root of the analysis object
        /// </param>
        /// <param name="largestSpurCalc">
        /// the largest spur is typically the second tone of a two tone test, but it can also be the intermodulation products,
        /// which can be larger than a second tone which is near the Nyquist frequency</param>
        /// <param name="inconstantErrorCalculator">the Inconstant Error was calculated differently in our earlier software</param>
        public HasKnownCarrierWaveAnalyzer(T hasKnownCarrierWaveInstance,
            ILargestSpurCalc<T> largestSpurCalc,
            IPerformanceSpecCalc<T> inconstantErrorCalculator)
        {
            // Both calculators run lazily on first read of LargestSpur and InconstantErrorRaw,
            // against the instance given here.
            HasKnownCarrierWaveInstance = hasKnownCarrierWaveInstance;
            LargestSpurCalculator = largestSpurCalc;
            InconstantErrorCalculator = inconstantErrorCalculator;
        }

        /// <summary>
        /// largest spur is typically the second tone of a two tone test, but it can also be the intermodulation products,
        /// which can be larger than a second tone which is near the Nyquist frequency
        /// </summary>
        private ILargestSpurCalc<T> LargestSpurCalculator { get; }

        /// <summary>
        /// the Inconstant Error was calculated differently in our earlier software
        /// </summary>
        private IPerformanceSpecCalc<T> InconstantErrorCalculator { get; }

        #region IHasKnownCarrierWave
        /// <inheritdoc/>
        public Spur LargestSpur
        {
            get
            {
                // Computed once and cached; null is the "not yet calculated" marker.
                if (_largestSpur == null)
                {
                    _largestSpur = LargestSpurCalculator.Calculate(HasKnownCarrierWaveInstance);
                }
                return _largestSpur;
            }
        }

        /// <inheritdoc/>
        public double InconstantErrorRaw
        {
            get
            {
                // Zero marks "not yet calculated", so an exact zero result is recomputed each time
                // it is read.
                if (0.0 == _inconstantErrorRaw)
                {
                    _inconstantErrorRaw = InconstantErrorCalculator.Calculate(HasKnownCarrierWaveInstance);
                }
                return _inconstantErrorRaw;
            }
        }
        #endregion

        /// <summary>
        /// Converts from raw amplitude units to decibels below carrier (dBc)
        /// </summary>
        public double ConvertRawAmplitudeToDBc(double rawAmplitude)
        {
            // Ratio to the carrier in dB; a raw amplitude equal to the carrier gives 0 dBc, one
            // tenth of it gives -20 dBc if dB takes 20·log10. A zero carrier divides by zero.
            return SpectralAnalysis.dB(rawAmplitude / HasKnownCarrierWaveInstance.CarrierWaveAmplitudeRaw);
        }

        private Spur _largestSpur { get; set; }
        private double _inconstantErrorRaw { get; set; }
    }
}

namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// This class is an internal parameter used in IHasKnownCarrierWave FFTs
    /// It explains how to compute the performance parameters that IHasKnownCarrierWave cares about.
    /// </summary>
    class HasKnownCarrierWaveAnalyzer<T> where T : IHasKnownCarrierWave
    {
        #region Constructor

        /// <summary>
        /// Constructor. Fills internal state, does not analyze data
        /// </summary>
        public HasKnownCarrierWaveAnalyzer(T hasKnownCarrierWaveInstance, ILargestSpurCalc<T> largestSpurCalc, IPerformanceSpecCalc<T> inconstantErrorCalculator)
        {
            HasKnownCarrierWaveInstance = hasKnownCarrierWaveInstance;
            LargestSpurCalculator = largestSpurCalc;
            InconstantErrorCalculator = inconstantErrorCalculator;
        }

        private T HasKnownCarrierWaveInstance { get; }
        private ILargestSpurCalc<T> LargestSpurCalculator { get; }
        private IPerformanceSpecCalc<T> InconstantErrorCalculator { get; }

        #endregion

        #region Public Interface
        /// <summary>
        /// See IHasKnownCarrierWave.LargestSpur for a description
        /// </summary>
        public Spur LargestSpur
        {
            // null means not computed; the calculator runs at most once while it returns non-null.
            get
            {
                // if I already calculated the value...
                if (_largestSpur != null)
                    return _largestSpur;

                // ...otherwise, calculate it...
                _largestSpur = LargestSpurCalculator.Calculate(HasKnownCarrierWaveInstance);

                // ...then return the value
                return _largestSpur;
            }
        }

        /// <summary>
        /// See IHasKnownCarrierWave for details
        /// </summary>
        public double InconstantErrorRaw
        {
            // A cached 0.0 is treated as not computed, so a zero result is recomputed on every
            // read.
            get
            {
                // If I've already calculated the value...
                if (0.0 != _inconstantErrorRaw)
                    return _inconstantErrorRaw;

                // ...otherwise, just calculate it
                _inconstantErrorRaw = InconstantErrorCalculator.Calculate(HasKnownCarrierWaveInstance);

                // Return the value calculated
                return _inconstantErrorRaw;
            }
        }

        /// <summary>
        /// Converts a raw Amplitude to a dBc number.
        /// </summary>
        /// <param name="rawAmplitude">The raw amplitude</param>
        /// <returns>The corresponding magnitude in decibels, referenced to the carrier wave amplitude.</returns>
        public double ConvertRawAmplitudeToDBc(double rawAmplitude)
        {
            // Expresses the amplitude as a ratio to the carrier. Passing the carrier amplitude
            // itself gives the dB of 1, and reading CarrierWaveAmplitudeRaw may trigger its lazy
            // calculation. A zero carrier makes the ratio infinite or NaN.
            return SpectralAnalysis.dB(rawAmplitude / HasKnownCarrierWaveInstance.CarrierWaveAmplitudeRaw);
        }

        #endregion

        #region Helpers

        private Spur _largestSpur { get; set; }
        private double _inconstantErrorRaw { get; set; }

        #endregion
    }
}

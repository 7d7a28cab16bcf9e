using FFTAnalysis.Interfaces;

namespace FFTAnalysis
{
    /// <summary>
    /// An abstract representation of a FFT analysis.
    /// This gives us a noise floor from the base functionality,
    /// the narrower bandwidth, the larger available signal to noise,
    /// but some interesting manipulation means that there are also other SNRs.
    /// This is also useful mostly
    /// for when you're looking at something simple, like a DAC test, which
    /// has just a few parts and a noise floor.
    /// </summary>
    /// <remarks>
    /// Spurs as we have known and loved them are really only defined when there is a HasNoiseConceptInstance
    /// because spurs are defined as bands that ignore noise.
    /// </remarks>
    internal class HasNoiseConceptAnalyzer<T> where T : IHasNoiseConcept
    {
        /// <summary>
        /// walk back up the aggregation chain until you get to the actual root of the analysis object
        /// </summary>
        private T HasNoiseConceptInstance { get; }

        /// <summary>
        /// the noise floor can be calculated in different ways,
        /// which we use in different circumstances
        /// </summary>
        private INoiseFloorCalc<T> NoiseFloorCalculator { get; }

        /// <summary>
        /// Each noise figure is computed on first read by the given calculator and cached in the
        /// members below.
        /// </summary>
        public HasNoiseConceptAnalyzer(T hasNoiseConceptInstance, INoiseFloorCalc<T> noiseFloorCalculator)
        {
            HasNoiseConceptInstance = hasNoiseConceptInstance;
            NoiseFloorCalculator = noiseFloorCalculator;
        }

        #region IHasNoiseConcept
        /// <inheritdoc/>
        public double TotalNoiseAmplitudeRaw
        {
            get
            {
                // Zero is the "not yet calculated" marker, so a true zero noise total is
                // recalculated on every read.
                if (0.0 == _totalNoiseAmplitude)
                {
                    _totalNoiseAmplitude = NoiseFloorCalculator.GetTotalNoiseAmplitude(HasNoiseConceptInstance);
                }
                return _totalNoiseAmplitude;
            }
        }

        /// <inheritdoc/>
        public double AvgBinNoise
        {
            get
            {
                // Same zero-as-unset caching; spur amplitude calculators subtract this value as
                // the per bin noise floor.
                if (0.0 == _avgBinNoise)
                {
                    _avgBinNoise = NoiseFloorCalculator.GetAvgBinNoise(HasNoiseConceptInstance);
                }
                return _avgBinNoise;
            }
        }

        /// <inheritdoc/>
        public double NoiseSpectralDensity
        {
            get
            {
                // Same zero-as-unset caching for the noise spectral density.
                if (0.0 == _nsd)
                {
                    _nsd = NoiseFloorCalculator.GetNoiseSpectralDensity(HasNoiseConceptInstance);
                }
                return _nsd;
            }
        }
        #endregion

        private double _totalNoiseAmplitude { get; set; }
        private double _avgBinNoise { get; set; }
        private double _nsd { get; set; }
    }
}

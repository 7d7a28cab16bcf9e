namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// This class is an internal parameter used in IHasNoiseConcept FFTs
    /// It explains how to compute the performance parameters that IHasNoiseConcept cares about.
    /// </summary>
    class HasNoiseConceptAnalyzer<T> where T : IHasNoiseConcept
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public HasNoiseConceptAnalyzer(T hasNoiseConceptInstance, INoiseFloorCalc<T> noiseFloorCalculator)
        {
            HasNoiseConceptInstance = hasNoiseConceptInstance;
            NoiseFloorCalculator = noiseFloorCalculator;
        }

        private T HasNoiseConceptInstance { get; }
        private INoiseFloorCalc<T> NoiseFloorCalculator { get; }

        #endregion

        #region Public Interface

        /// <summary>
        /// See IHasNoiseConcept.CalculateSpurAmplitude documentation for how to compute this value
        /// </summary>
        /// <param name="spur">The spur to work on</param>
        /// <returns>The calculated raw amplitude</returns>
        public double CalculateSpurAmplitude(ISpur spur)
        {
            // Sums bin value minus local noise floor over the inclusive range LeftBin..RightBin.
            // Each index goes through ArrayWrap with the spectrum length before use, so a band may
            // start below 0 or end past the last bin.
            double amplitudeOfSpur = 0.0;
            for (var i = spur.LeftBin; i <= spur.RightBin; ++i)
            {
                var ii = SpectralAnalysis.ArrayWrap(i, HasNoiseConceptInstance.AmplitudeSpectrumLength);
                amplitudeOfSpur += HasNoiseConceptInstance.GetBinValue(ii);
                amplitudeOfSpur -= HasNoiseConceptInstance.GetNoiseFloorAtBin((uint)ii);
            }

            // if I don't get the number I want, see if the algo worked, and if so,
            // then just the signal itself should be returned
            if (amplitudeOfSpur <= 0.0)
                amplitudeOfSpur = HasNoiseConceptInstance.GetBinValue(spur.CenterBin);

            return amplitudeOfSpur;
        }

        /// <summary>
        /// See IHasNoiseConcept.GetNoiseFloorAtBin for a full description and discussion
        /// </summary>
        /// <param name="binLocation">The bin to calculate the noise floor amplitude (raw) at</param>
        /// <returns>The noise floor amplitude (raw) at the supplied bin</returns>
        public double GetNoiseFloorAtBin(uint binLocation)
        {
            // Pure delegation; the floor model lives entirely in the noise floor calculator.
            return NoiseFloorCalculator.GetNoiseFloorAtBin(HasNoiseConceptInstance, binLocation);
        }

        /// <summary>
        /// the total raw amplitude of the noise, as defined in the IHasNoiseConcept documentation
        /// </summary>
        /// <returns>the total raw amplitude of the noise</returns>
        public double TotalNoiseAmplitudeRaw
        {
            // 0.0 is the not-computed marker, so a zero total noise is recomputed on each read.
            get
            {
                // if I've already calculated the value...
                if (0.0 != _totalNoiseAmplitude)
                    return _totalNoiseAmplitude;

                // ...otherwise, calculate it...
                _totalNoiseAmplitude = NoiseFloorCalculator.GetTotalNoiseAmplitude(HasNoiseConceptInstance);

                // ...and return thet alculated value
                return _totalNoiseAmplitude;
            }
        }

        /// <summary>
        /// the noise spectral density of the noise, as defined by "people in the trade".<br/>
        /// refer to the IHasNoiseConcept documentation for formula
        /// </summary>
        /// <returns>the noise spectral density raw value</returns>
        public double NoiseSpectralDensity
        {
            // Same 0.0 marker rule as the total noise amplitude.
            get
            {
                // If I've already calculated the value...
                if (0.0 != _nsd)
                    return _nsd;

                // ...otherwise, just calculate it 
                _nsd = NoiseFloorCalculator.GetNoiseSpectralDensity(HasNoiseConceptInstance);

                // And return the calculated value
                return _nsd;
            }
        }

        #endregion

        /// <summary>
        /// Used for storing the calculated output of TotalNoiseAmplitude so that you don't have to re-calculate it
        /// </summary>
        double _totalNoiseAmplitude { get; set; }

        /// <summary>
        /// Used for storing the calculted output of NoiseSpectralDensity
        /// </summary>
        double _nsd { get; set; }
    }
}

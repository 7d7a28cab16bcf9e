namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// This class is an internal parameter used in IHasExcludeBands FFTs
    /// It explains how to compute the performance parameters that IHasExcludeBands cares about.
    /// I.e. those perfomance parameters that depend on the spur map
    /// </summary>
    /// <typeparam name="T">The type of instance that will be passed to this for stats analysis. Varies depending on MixingType</typeparam>
    class HasExcludeBandsAnalyzer<T> where T : IHasSpurs
    {
        #region Constructor

        /// <summary>
        /// Constructor. 
        /// </summary>
        public HasExcludeBandsAnalyzer(T hasExcludeBandsInstance, ISpurProvider<T> bandProvider, IPerformanceSpecCalc<IHasSpurs> carrierWaveAmplitudeCalculator, IPerformanceSpecCalc<T> thdCalculator)
        {
            // The instance is only stored here. Every property below computes on first read and
            // reads its data back through this instance.
            HasExcludeBandsInstance = hasExcludeBandsInstance;
            BandProvider = bandProvider;
            THDCalculator = thdCalculator;
            CarrierWaveAmplitudeCalculator = carrierWaveAmplitudeCalculator;

            // Both flags start false, so the first read of Spurs attaches amplitudes.
            _spursHaveAmplitudes = false;
            _fundamentalsHaveAmplitudes = false;
        }

        T HasExcludeBandsInstance { get; }
        protected ISpurProvider<T> BandProvider { get; }
        protected IPerformanceSpecCalc<T> THDCalculator { get; }
        protected IPerformanceSpecCalc<IHasSpurs> CarrierWaveAmplitudeCalculator { get; }

        #endregion

        #region Public Interface

        /// <summary>
        /// See IHasExcludeBands interface for details about carrier wave amplitude
        /// </summary>
        public double CarrierWaveAmplitudeRaw
        {
            // A cached value of exactly 0.0 counts as not yet computed, so a true zero amplitude
            // is recomputed on every read.
            get
            {
                // If I've already calculated this value...
                if (0.0 != _carrierWaveAmplitudeRaw)
                    return _carrierWaveAmplitudeRaw;

                // ...otherwise see IHasExcludeBands.CarrierWaveAmplitudeRaw for method calc
                _carrierWaveAmplitudeRaw = CarrierWaveAmplitudeCalculator.Calculate(HasExcludeBandsInstance);
                return _carrierWaveAmplitudeRaw;
            }
        }

        /// <summary>
        /// Sum of all non-fundamental auto-detect ("other") spurs specified in IHasExcludeBands
        /// </summary>
        public double THD
        {
            // Same rule as the carrier amplitude: 0.0 means not computed, so a zero THD is
            // recomputed on each read.
            get
            {
                // If I've already calculated this value...
                if (0.0 != _thd)
                    return _thd;

                // ...otherwise, calculate it...
                _thd = THDCalculator.Calculate(HasExcludeBandsInstance);

                // ...and return it
                return _thd;
            }
        }

        /// <summary>
        /// The spur within the IHasExcludeBands report which has the greatest amplitude.
        /// Does not include the DC spur.
        /// </summary>
        public Spur WorstOther
        {
            // null means not computed. WorstOtherCalc excludes every band in
            // SpursWithoutAmplitudes, so the result is the tallest bin outside all known bands.
            get
            {
                // If I've already calculated this value...
                if (_worstOther != null)
                    return _worstOther;

                // ...otherwise, calculate it...
                _worstOther = new WorstOtherCalc<T>().Calculate(HasExcludeBandsInstance);

                // ...and return it
                return _worstOther;
            }
        }

        /// <summary>
        /// The amplitude-augmented array of spurs that HasExcludeBands cares about.
        /// </summary>
        public ISpur[] Spurs
        {
            // Amplitudes are attached in place. Each entry of the SpursWithoutAmplitudes array is
            // replaced by a built Spur, so after the first read that same array also holds
            // amplitude-carrying spurs.
            get
            {
                // If spurs don't have amplitudes yet...
                if (!_spursHaveAmplitudes)
                {
                    // ...then attach them

                    for (int i = 0; i < HasExcludeBandsInstance.SpursWithoutAmplitudes.Length; ++i)
                    {
                        var tempSpur = HasExcludeBandsInstance.SpursWithoutAmplitudes[i];
                        // Spur.Build is given the instance because the amplitude is read from its
                        // spectrum.
                        HasExcludeBandsInstance.SpursWithoutAmplitudes[i] = Spur.Build(tempSpur, HasExcludeBandsInstance);
                    }
                }


                // The spurs now have amplitudes
                _spursHaveAmplitudes = true;

                // return the spurs with amplitudes
                return HasExcludeBandsInstance.SpursWithoutAmplitudes;
            }
        }

        /// <summary>
        /// The amplitude-augmented iteration of all fundamentals that HasExcludeBands cares about.
        /// </summary>
        public ISpur[] Fundamentals
        {
            // Counts first, then fills, so the result array has exactly one slot per fundamental.
            // This is not cached, so each read builds a new array, in the same order as
            // SpursWithoutAmplitudes.
            get
            {
                // Make a sub array of only the fundamentals

                // First, let me count how many fundamentals there are
                var fundamentalCount = 0;
                foreach (var spur in SpursWithoutAmplitudes)
                {
                    if (SpurTypes.Fundamental == spur.Type)
                        fundamentalCount++;
                }

                // then make an output array of the correct size
                var retValue = new ISpur[fundamentalCount];

                // then fill it with the fundamentals
                fundamentalCount = 0;
                foreach (var spur in SpursWithoutAmplitudes)
                {
                    if (SpurTypes.Fundamental == spur.Type)
                    {
                        retValue[fundamentalCount] = spur;
                        fundamentalCount++;
                    }
                }

                return retValue;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The unamplituded version of the Spurs property
        /// </summary>
        public ISpur[] SpursWithoutAmplitudes
        {
            get
            {
                // The ordered band list is built once; later reads return the same array instance.
                if (null == _spurs)
                {
                    // get a provisional list of bands, not necessarily in the right order
                    var provisionalBands = BandProvider.GetBands(HasExcludeBandsInstance);

                    // if they overlap...
                    if (HarmonicSpurProvider<IHasSpurs>.DoSpursOverlap(provisionalBands, HasExcludeBandsInstance.AmplitudeSpectrumLength))
                    {
                        // ...and there is at most one fundamental tone, then give a warning
                        // Else just keep running
                        var untransformedFundamentalToneCount = HasExcludeBandsInstance.UntransformedFundamentalTones.Length;
                        // The overlap warning is raised only for zero or one fundamental. With two
                        // or more fundamentals, overlapping bands pass silently.
                        if (untransformedFundamentalToneCount == 0 || untransformedFundamentalToneCount == 1)
                        {
                            FFTAnalysis.Warning.OverlappingHarmonicsWarning harmonicsOverlapWarning = new FFTAnalysis.Warning.OverlappingHarmonicsWarning("Some harmonics may overlap the fundamental tone, or each other." +
                                          "This occurs when the input frequency is very low, causing all harmonics to cluster close to the fundamental tone, " +
                                          "or when the frequency plan is bad, causing harmonics to alias back onto the fundamental, or when there are not enough samples in the FFT. Try adjusting your input frequency or increasing the number of samples in your FFT.");
                            HasExcludeBandsInstance.Warn(harmonicsOverlapWarning);
                        }
                    }

                    // arrange them in the correct order
                    var tempSpurs = new ISpur[provisionalBands.Length];
                    // Reorders the bands to follow SpectrumIterator order. A band whose center bin
                    // the iterator never visits is dropped. Example: bands centred at 40 and 10
                    // with iterator 0..63 give [10, 40].
                    int ii = 0;
                    foreach (var testIndex in HasExcludeBandsInstance.SpectrumIterator)
                    {
                        foreach (var badSpur in provisionalBands)
                        {
                            if (badSpur.CenterBin == testIndex)
                                tempSpurs[ii++] = badSpur;
                        }
                    }

                    // put array of correct size into permament _bands
                    _spurs = new ISpur[ii];
                    // Trims the result to the number of bands actually placed.
                    for (int i = 0; i < ii; i++)
                    {
                        _spurs[i] = tempSpurs[i];
                    }
                }

                return _spurs;
            }
        }

        ISpur[] _spurs { get; set; }
        Spur _worstOther { get; set; }
        bool _fundamentalsHaveAmplitudes { get; set; }
        bool _spursHaveAmplitudes { get; set; }
        double _carrierWaveAmplitudeRaw { get; set; }
        double _thd { get; set; }

        #endregion
    }
}

using System;
using System.Linq;

namespace FFTAnalysis
{
    /// <summary>
    /// An abstract representation of a FFT analysis.
    /// This works with things that have Exclude Bands, which are the bands over which
    /// noise is not measured.
    /// This is useful mostly
    /// for when you're looking at something simple, like a DAC test, which
    /// has just a few parts and a noise floor.
    /// </summary>
    /// <typeparam name="T">the type of analysis you want to retain after it is completed</typeparam>
    /// <see cref="HasNoiseConceptAnalyzer{T}">HasNoiseConceptAnalyzer</see>
    internal class HasExcludeBandsAnalyzer<T> where T : IHasSpurs
    {
        /// <summary>
        /// walk back up the aggregation chain until you get to the actual root of the analysis object
        /// </summary>
        private T HasExcludeBandsInstance { get; }

        /// <summary>
        /// this function tells us where to expect our spurs in the frequency domain
        /// </summary>
        protected ISpurProvider<T> BandProvider { get; }

        #region Constructor
        /// <summary>
        /// dynamically calculates THD as it is asked of
        /// </summary>
        protected IPerformanceSpecCalc<T> THDCalculator { get; }

        /// <param name="hasExcludeBandsInstance">the root of the analysis aggregation chain</param>
        /// <param name="bandProvider">where to expect our spurs</param>
        /// <param name="thdCalculator">Something to calculate our total harmonic distortion</param>
        public HasExcludeBandsAnalyzer(T hasExcludeBandsInstance, ISpurProvider<T> bandProvider,
            IPerformanceSpecCalc<T> thdCalculator)
        {
            // Results are cached lazily in the private members set below; the two amplitude flags
            // start false so the first read of Spurs builds the amplitudes.
            HasExcludeBandsInstance = hasExcludeBandsInstance;
            BandProvider = bandProvider;
            THDCalculator = thdCalculator;
            _spursHaveAmplitudes = false;
            _fundamentalsHaveAmplitudes = false;
        }
        #endregion

        #region IHasCarrierWave
        /// <inheritdoc/>
        public double CarrierWaveAmplitudeRaw
        {
            get
            {
                // A zero total doubles as "not yet computed", so a genuine zero sum is recomputed
                // on every read rather than cached.
                if (0.0 == _carrierWaveAmplitudeRaw)
                {
                    // Sums the raw amplitude of every fundamental, so a two tone test gets the
                    // combined carrier of both tones.
                    foreach (var fundamental in Fundamentals)
                    {
                        _carrierWaveAmplitudeRaw += HasExcludeBandsInstance.CalculateSpurAmplitude(fundamental);
                    }
                }
                return _carrierWaveAmplitudeRaw;
            }
        }
        #endregion

        #region IHasSpurs
        /// <inheritdoc/>
        public double THD
        {
            get
            {
                // Zero stands for "not yet calculated", so a THD of exactly zero is recalculated
                // on each read.
                if (0.0 == _thd)
                {
                    _thd = THDCalculator.Calculate(HasExcludeBandsInstance);
                }
                return _thd;
            }
        }

        /// <inheritdoc/>
        public Spur WorstOther
        {
            get
            {
                // Built once on first read and reused afterwards; later changes to the spectrum
                // are not reflected.
                if (_worstOther == null)
                {
                    _worstOther = new WorstOtherCalc<T>().Calculate(HasExcludeBandsInstance);
                }
                return _worstOther;
            }
        }

        /// <inheritdoc/>
        public ISpur[] Spurs
        {
            get
            {
                // Replaces each entry in place with an amplitude-bearing spur, so the cached
                // SpursWithoutAmplitudes array holds built spurs after the first read.
                if (!_spursHaveAmplitudes)
                {
                    for (int i = 0; i < HasExcludeBandsInstance.SpursWithoutAmplitudes.Length; i++)
                    {
                        var spur = HasExcludeBandsInstance.SpursWithoutAmplitudes[i];
                        HasExcludeBandsInstance.SpursWithoutAmplitudes[i] = Spur.Build(spur, HasExcludeBandsInstance);
                    }
                }
                // Set after the loop so later reads return the same array without rebuilding any
                // spur.
                _spursHaveAmplitudes = true;
                return HasExcludeBandsInstance.SpursWithoutAmplitudes;
            }
        }

        /// <inheritdoc/>
        public ISpur[] Fundamentals
        {
            // Two passes over the spurs: the first counts the fundamentals so the result array is
            // sized exactly, the second fills it in spur order. No fundamentals gives an empty
            // array.
            get
            {
                int count = 0;
                foreach (var spur in SpursWithoutAmplitudes)
                {
                    if (SpurTypes.Fundamental == spur.Type)
                    {
                        count++;
                    }
                }
                var fundamentals = new ISpur[count];
                count = 0;
                foreach (var spur in SpursWithoutAmplitudes)
                {
                    if (SpurTypes.Fundamental == spur.Type)
                    {
                        fundamentals[count] = spur;
                        count++;
                    }
                }
                return fundamentals;
            }
        }
        #endregion

        /// <summary>
        /// calculates our array of spurs as a private property
        /// If we've already done this calculation, we just return the 
        /// cache.
        /// </summary>
        public ISpur[] SpursWithoutAmplitudes
        {
            get
            {
                //if we haven't calculated this before
                if (_spurs == null)
                {
                    //get all the bands we're supposed to check for spurs
                    ISpur[] _allbands = BandProvider.GetBands(HasExcludeBandsInstance);
                    //create an array to hold spurs we've determined are actual spurs and not garbage
                    ISpur[] usedBands = new ISpur[_allbands.Length];
                    //start with index 0
                    int usedBandsIndex = 0;

                    // iterates from low to high, this happens to be the order of
                    // left bin indexes (the provider implies the order by 
                    // offering them as a sequence sorted by left bin index)
                    foreach (int bin in HasExcludeBandsInstance.SpectrumIterator)
                    {
                        // A band is kept only when its center bin is visited by the spectrum
                        // iterator, so bands outside the analysed region are dropped; a band
                        // matched twice would be added twice and overflow usedBands.
                        foreach (ISpur band in _allbands)
                        {
                            if (band.CenterBin == bin)
                            {
                                usedBands[usedBandsIndex++] = band;
                            }
                        }
                    }
                    //compress the spurs into an array which has no slack
                    _spurs = new ISpur[usedBandsIndex];
                    // Copies only the filled entries, e.g. 6 provided bands with 4 inside the
                    // iterator give a 4 element cache.
                    for (int i = 0; i < usedBandsIndex; i++)
                    {
                        _spurs[i] = usedBands[i];
                    }
                }
                //return the spurs we've calculated
                return _spurs;
            }
        }

        /// <summary>
        /// the cached array of spurs,
        /// when this is first calculated
        /// </summary>
        private ISpur[] _spurs { get; set; }
        /// <summary>
        /// Null means the worst other spur has not been calculated yet.
        /// </summary>
        private Spur _worstOther { get; set; }
        private bool _fundamentalsHaveAmplitudes { get; set; }
        private bool _spursHaveAmplitudes { get; set; }
        private double _carrierWaveAmplitudeRaw { get; set; }
        private double _thd { get; set; }
    }
}

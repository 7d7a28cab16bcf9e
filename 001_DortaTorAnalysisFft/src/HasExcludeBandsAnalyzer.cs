/*
 * Lazily computes and caches spur data for an analysis: the ordered spur list, its fundamentals,
 * amplitude-bearing spurs, carrier amplitude, THD and the worst other spur. SpursWithoutAmplitudes
 * is the base: it asks the band provider for bands once, may warn about overlap, and orders them
 * by center bin. Spurs later replaces entries in the array returned by the instance's
 * SpursWithoutAmplitudes with built Spurs, and the calculators read back through the instance.
 * Double values use 0.0 to mean not yet computed, so a true result of zero is recalculated on each
 * access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Analysis.Fft
{
    internal class HasExcludeBandsAnalyzer<T> where T : IHasSpurs
    {
        private T HasExcludeBandsInstance { get; }
        protected ISpurProvider<T> BandProvider { get; }
        protected IPerformanceSpecCalc<T> THDCalculator { get; }
        protected IPerformanceSpecCalc<IHasSpurs> CarrierWaveAmplitudeCalculator { get; }

        public HasExcludeBandsAnalyzer(T hasExcludeBandsInstance, ISpurProvider<T> bandProvider, IPerformanceSpecCalc<IHasSpurs> carrierWaveAmplitudeCalculator, IPerformanceSpecCalc<T> thdCalculator)
        {
            HasExcludeBandsInstance = hasExcludeBandsInstance;
            BandProvider = bandProvider;
            THDCalculator = thdCalculator;
            CarrierWaveAmplitudeCalculator = carrierWaveAmplitudeCalculator;

            _spursHaveAmplitudes = false;
            _fundamentalsHaveAmplitudes = false;
        }

        public double CarrierWaveAmplitudeRaw
        {
            get
            {
                if (0.0 == _carrierWaveAmplitudeRaw)
                    _carrierWaveAmplitudeRaw = CarrierWaveAmplitudeCalculator.Calculate(HasExcludeBandsInstance);

                return _carrierWaveAmplitudeRaw;
            }
        }

        public double THD
        {
            get
            {
                if (0.0 == _thd)
                    _thd = THDCalculator.Calculate(HasExcludeBandsInstance);

                return _thd;
            }
        }

        public Spur WorstOther
        {
            get
            {
                if (_worstOther == null)
                    _worstOther = new WorstOtherCalc<T>().Calculate(HasExcludeBandsInstance);

                return _worstOther;
            }
        }

        public ISpur[] Spurs
        {
            get
            {
                // Converts in place: each entry is replaced by Spur.Build of itself, so later
                // readers of that array see the built spurs; the flag stops this from running
                // twice.
                if(!_spursHaveAmplitudes)
                { // If not...
                    // Iterate through our Spurs and recreate them as real spurs...
                    for (int i = 0; i < HasExcludeBandsInstance.SpursWithoutAmplitudes.Length; i++)
                    {
                        var spur = HasExcludeBandsInstance.SpursWithoutAmplitudes[i];
                        HasExcludeBandsInstance.SpursWithoutAmplitudes[i] = Spur.Build(spur, HasExcludeBandsInstance);
                    }
                }
                _spursHaveAmplitudes = true;
                return HasExcludeBandsInstance.SpursWithoutAmplitudes;
            }
        }

        public ISpur[] Fundamentals
        {
            get
            {
                // Two passes over the same list, first to size the array and then to fill it, keep
                // the fundamentals in center-bin order; types DC, Fundamental, Harmonic,
                // Fundamental give a count of 2 and an array of the second and fourth spurs.
                int c = 0;
                foreach (var spur in this.SpursWithoutAmplitudes)
                {
                    if(SpurTypes.Fundamental == spur.Type)
                    {
                        c++;
                    }
                }

                ISpur[] result = new ISpur[c];
                c = 0;
                foreach (var spur in this.SpursWithoutAmplitudes)
                {
                    if (SpurTypes.Fundamental == spur.Type)
                    {
                        result[c] = spur;
                        c++;
                    }
                }

                return result;
            }
        }

        public ISpur[] SpursWithoutAmplitudes
        {
            get
            {
                if(null == _spurs)
                { // If we haven't already...

                    // Bands are requested once; the ordered result is cached in _spurs.
                    ISpur[] dependencyBands = BandProvider.GetBands(HasExcludeBandsInstance);

                    // The overlap warning is raised only when there are zero or one fundamental
                    // tones; with more tones, overlap is not reported here.
                    if(HarmonicSpurProvider<IHasSpurs>.DoSpursOverlap(dependencyBands, HasExcludeBandsInstance.AmplitudeSpectrumLength))
                    {
                        int ftc = HasExcludeBandsInstance.UntransformedFundamentalTones.Length;
                        if (0 == ftc || 1 == ftc)
                        {
                            var warning = new Warning.OverlappingHarmonicsWarning("Some harmonics may overlap the fundamental tone, or each other." +
                                "This occurs when the input frequency is very low, causing all harmonics to cluster close to the fundamental tone, " +
                                "or when the frequency plan is bad, causing harmonics to alias back onto the fundamental, " +
                                "or when there are not enough samples in the FFT. Try adjusting your input frequency or increasing the number of samples" +
                                " in your FFT.");

                            HasExcludeBandsInstance.Warn(warning);
                        }
                    }

                    // Spurs are ordered by walking the spectrum in SpectrumIterator order and
                    // moving every band whose center bin matches into the compiled list; for
                    // centers 40, 10, 40 and a walk from bin 0 upward the order is 10, 40, 40. A
                    // band whose center bin the iterator never visits is left out of the result.
                    List<ISpur> compiledList = new List<ISpur>(dependencyBands.Length);

                    // build this dict of all the spurs for easy look up...
                    List<ISpur> dict = new List<ISpur>(dependencyBands);

                    // iterate the bins...
                    foreach (int bin in HasExcludeBandsInstance.SpectrumIterator)
                    {
                        // add all the spurs with this bin to the compiled list in order...
                        compiledList.AddRange(dict.Where(s => s.CenterBin == bin));
                        // remove all the spurs with this bin from the dict...
                        dict.RemoveAll(s => s.CenterBin == bin);
                        //and stop if we are out of spurs...
                        if (!dict.Any())
                        {
                            // Ends the walk once every band is placed, so the rest of the spectrum
                            // is not scanned.
                            break;
                        }
                    }

                    _spurs = compiledList.ToArray();
                }

                return _spurs;
            }
        }

        private ISpur[] _spurs {get; set;}
        private Spur _worstOther { get; set; }

        private bool _fundamentalsHaveAmplitudes { get; set; }
        private bool _spursHaveAmplitudes { get; set; }
        private double _carrierWaveAmplitudeRaw { get; set; }
        private double _thd { get; set; }
    }
}

/*
 * Computes noise-related figures for an analysis: spur amplitudes optionally corrected by the
 * per-bin noise floor, and total noise and noise spectral density obtained once from the injected
 * calculator and cached.
 */
using System.Collections.Generic;

namespace DortaTor.Analysis.Fft
{
    class HasNoiseConceptAnalyzer<T> where T : IHasNoiseConcept
    {
        private T
            HasNoiseConceptInstance;
        private INoiseFloorCalc<T>
            NoiseFloorCalculator;

        public HasNoiseConceptAnalyzer(T hasNoiseConceptInstance, INoiseFloorCalc<T> noiseFloorCalculator)
        {
            HasNoiseConceptInstance = hasNoiseConceptInstance;
            NoiseFloorCalculator = noiseFloorCalculator;
        }

        /// <summary>
        /// Sums the spur's bins; with SubtractNoiseFromSpurAmplitude set, the noise floor at each
        /// bin is taken out, and if nothing is left the center bin alone is returned.
        /// </summary>
        public double CalculateSpurAmplitude(ISpur spur)
        {
            double amplitudeOfSpur = 0.0;
            for (var i = spur.LeftBin; i <= spur.RightBin; ++i)
            {
                // Each index goes through SpectralAnalysis.ArrayWrap with the spectrum length, and
                // that mapped index is used for both the bin value and the noise floor lookup.
                var ii = SpectralAnalysis.ArrayWrap(i, HasNoiseConceptInstance.AmplitudeSpectrumLength);
                amplitudeOfSpur += HasNoiseConceptInstance.GetBinValue(ii);
                if (HasNoiseConceptInstance.SubtractNoiseFromSpurAmplitude)
                    amplitudeOfSpur -= HasNoiseConceptInstance.GetNoiseFloorAtBin((uint)ii);
            }

            // For bins 3, 4, 3 with a floor of 4 each, 10 - 12 = -2, so the center bin's value 4
            // is returned; the center bin is read without ArrayWrap.
            if (amplitudeOfSpur <= 0.0)
                amplitudeOfSpur = HasNoiseConceptInstance.GetBinValue(spur.CenterBin);

            return amplitudeOfSpur;
        }

        public double GetNoiseFloorAtBin(uint binLocation)
        {
            return NoiseFloorCalculator.GetNoiseFloorAtBin(HasNoiseConceptInstance, binLocation);
        }


        /// <summary>
        /// Nullable caches, unlike the 0.0 markers elsewhere, so a computed zero is kept and not
        /// requested again.
        /// </summary>
        private double? _totalNoiseAmplitude;

        public double TotalNoiseAmplitudeRaw
        {
            get
            {
                if (!_totalNoiseAmplitude.HasValue)
                {
                    _totalNoiseAmplitude = this.NoiseFloorCalculator.GetTotalNoiseAmplitude(this.HasNoiseConceptInstance);
                }
                return _totalNoiseAmplitude.GetValueOrDefault();
            }
        }

        private double? _nsd;

        public double NoiseSpectralDensity
        {
            get
            {
                if (!_nsd.HasValue)
                {
                    _nsd = this.NoiseFloorCalculator.GetNoiseSpectralDensity(this.HasNoiseConceptInstance);
                }
                return _nsd.GetValueOrDefault();
            }
        }

    }
}

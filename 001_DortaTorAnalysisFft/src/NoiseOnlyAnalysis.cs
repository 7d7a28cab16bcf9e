/*
 * Analysis for a spectrum handled as noise alone, with no carrier to measure against. Noise
 * figures come from a HasNoiseConceptAnalyzer built around this object and its noise-floor calc.
 * Largest-spur figures come from the injected largest-spur calc. Spectrum iteration and spur cones
 * come from providers held by the CoreFFTAnalysis base. Decibel results go through the base's
 * ConvertRawAmplitudeToDBFS, and SNRFS is the negated total-noise level.
 */
using System.Collections.Generic;

namespace DortaTor.Analysis.Fft
{
    public class NoiseOnlyAnalysis :
        CoreFFTAnalysis<NoiseOnlyAnalysis>,
        IHasNoiseConcept
    {
        public NoiseOnlyAnalysis(
            IFrequencyTransformer frequencyTransformer,
            IAmplitudeSpectrumProvider amplitudeSpectrumProvider,
            ISpectrumIteratorProvider<NoiseOnlyAnalysis> spectrumIteratorProvider,
            ISpurAmplitudeCalc<NoiseOnlyAnalysis> spurAmplitudeCalc,
            ILargestSpurCalc<NoiseOnlyAnalysis> largestSpurCalc,
            INoiseFloorCalc<NoiseOnlyAnalysis> noiseFloorCalc,
            double fullScaleAmplitude,
            double sampleRate,
            bool isSampleDataComplex,
            bool isComplexToReal,
            Symmetries spectrumSymmetry) :
            base(
                frequencyTransformer,
                amplitudeSpectrumProvider,
                spectrumIteratorProvider,
                spurAmplitudeCalc,
                fullScaleAmplitude,
                sampleRate,
                isSampleDataComplex,
                isComplexToReal,
                spectrumSymmetry)
        {
            // The base constructor has already run, so the analyzer receives this object with its
            // base state set. LargestSpurCalc is assigned only afterwards, so nothing run during
            // this call may read LargestSpur.
            this.NoiseAnalyzer = new HasNoiseConceptAnalyzer<NoiseOnlyAnalysis>(
                this,
                noiseFloorCalc);

            this.LargestSpurCalc = largestSpurCalc;
        }

        private HasNoiseConceptAnalyzer<NoiseOnlyAnalysis> NoiseAnalyzer { get; set; }

        private ILargestSpurCalc<NoiseOnlyAnalysis> LargestSpurCalc { get; set; }

        public double GetNoiseFloorAtBin(uint binLocation)
        {
            return this.NoiseAnalyzer.GetNoiseFloorAtBin(binLocation);
        }

        /// <summary>
        /// There is no carrier to compare against, so a spur's noise is always taken out of it.
        /// </summary>
        public bool SubtractNoiseFromSpurAmplitude { get { return true; } }

        public double TotalNoiseAmplitudeRaw { get { return this.NoiseAnalyzer.TotalNoiseAmplitudeRaw; } }
        public double TotalNoiseAmplitudeDBFS { get { return this.ConvertRawAmplitudeToDBFS(this.TotalNoiseAmplitudeRaw); } }

        /// <summary>
        /// The per-bin average is simply the floor reported at bin 0.
        /// </summary>
        public double AvgBinNoise { get { return this.GetNoiseFloorAtBin(0); } }
        public double NoiseSpectralDensity { get { return this.NoiseAnalyzer.NoiseSpectralDensity; } }
        public double NSD { get { return this.NoiseSpectralDensity; } }

        /// <summary>
        /// Nothing is cached here: each read calls Calculate again, and so does each read of
        /// LargestSpurAmplitudeRaw or LargestSpurAmplitudeDBFS.
        /// </summary>
        public Spur LargestSpur { get { return this.LargestSpurCalc.Calculate(this); } }
        public double LargestSpurAmplitudeRaw { get { return LargestSpur.AmplitudeRaw; } }
        public double LargestSpurAmplitudeDBFS { get { return this.ConvertRawAmplitudeToDBFS(this.LargestSpurAmplitudeRaw); } }

        /// <summary>
        /// Example: total noise at -72 dBFS gives an SNRFS of 72.
        /// </summary>
        public double SNRFS { get { return -this.TotalNoiseAmplitudeDBFS; } }

        protected override IEnumerable<int> GetSpectrumIterator()
        {
            return this.SpectrumIteratorProvider.GetSpectrumIterator(this);
        }

        protected override double GetSpectralLengthInHertz()
        {
            return this.SpectrumIteratorProvider.GetSpectralLengthInHertz(this);
        }

        /// <summary>
        /// The noise analyzer computes spur amplitudes, while the cone bounds in the next method
        /// come from the base's spur amplitude calc.
        /// </summary>
        public override double CalculateSpurAmplitude(ISpur spur)
        {
            return this.NoiseAnalyzer.CalculateSpurAmplitude(spur);
        }

        public override void CalculateSpurAmplitudeCone(ISpur spur, out int leftBin, out int rightBin)
        {
            this.SpurAmplitudeCalc.AmplitudeCone(this, spur, out leftBin, out rightBin);
        }
    }
}

/*
 * Runs an N-tone analysis that holds no time domain data of its own, so the spectrum is whatever
 * the injected amplitude spectrum provider returns, for instance an already calculated array. Each
 * override below hands this instance, already typed as NoTransformNToneFFTAnalysis and so needing
 * no cast, to the matching injected provider or calculator. That way the spectrum, iteration
 * range, spectral length and spur amplitude hooks of the base class are all answered by those
 * collaborators. Both cone overloads go to the same calculator; with a BaseSpurAmplitudeCalc the
 * spur overload just uses the spur's CenterBin, so both give identical bounds for the same center.
 */
using FFTAnalysis.Interfaces;
using System.Collections.Generic;

namespace FFTAnalysis
{
    /// <summary>
    /// This is an analysis that can be used on its own without a lot of extra-ordinary functionality.
    /// </summary>
    public class NoTransformNToneFFTAnalysis : NToneFFTAnalysis<NoTransformNToneFFTAnalysis>
    {
        /// <summary>
        /// Takes the same arguments as VENToneFFTAnalysis minus timeDomainData and forwards them
        /// all to NToneFFTAnalysis unchanged. The parameter spelled AmplitudeSpectrumProvider is
        /// the constructor argument, not the inherited property of the same name that the overrides
        /// below read.
        /// </summary>
        public NoTransformNToneFFTAnalysis(IFrequencyTransformer frequencyTransformer,
            IAmplitudeSpectrumProvider<NoTransformNToneFFTAnalysis> AmplitudeSpectrumProvider,
            ISpectrumIteratorProvider<NoTransformNToneFFTAnalysis> spectrumIteratorProvider,
            ISpurAmplitudeCalc<NoTransformNToneFFTAnalysis> spurAmplitudeCalculator,
            ISpurProvider<NoTransformNToneFFTAnalysis> spurProvider,
            ILargestSpurCalc<NoTransformNToneFFTAnalysis> largestSpurAmplitudeCalc,
            IPerformanceSpecCalc<NoTransformNToneFFTAnalysis> thdCalc,
            IPerformanceSpecCalc<NoTransformNToneFFTAnalysis> inconstantErrorCalc,
            INoiseFloorCalc<NoTransformNToneFFTAnalysis> noiseFloorCalc,
            double[] fundamentalTones,
            double fullScaleAmplitude,
            double sampleRate,
            bool isSampleDataComplex,
            bool isComplexToReal,
            Singletons.Symmetries spectrumSymmetry)
            : base(frequencyTransformer,
            AmplitudeSpectrumProvider,
            spectrumIteratorProvider,
            spurAmplitudeCalculator,
            spurProvider,
            largestSpurAmplitudeCalc,
            thdCalc,
            inconstantErrorCalc,
            noiseFloorCalc, 
            fundamentalTones, 
            fullScaleAmplitude, 
            sampleRate, 
            isSampleDataComplex, 
            isComplexToReal,
            spectrumSymmetry)
        { }

        /// <inheritdoc/>
        protected override double[] _getAmplitudeSpectrum() { return AmplitudeSpectrumProvider.GetAmplitudeSpectrum(this); }

        /// <inheritdoc/>
        protected override IEnumerable<int> GetSpectrumIterator() { return SpectrumIteratorProvider.GetSpectrumIterator(this); }
        /// <inheritdoc/>
        protected override double GetSpectralLengthInHertz() { return SpectrumIteratorProvider.GetSpectralLengthInHertz(this); }
        /// <inheritdoc/>
        public override double CalculateSpurAmplitude(ISpur spur) { return SpurAmplitudeCalc.CalculateSpurAmplitude(this, spur); }
        /// <inheritdoc/>
        public override void CalculateSpurAmplitudeCone(ISpur spur, out int leftBin, out int rightBin) { SpurAmplitudeCalc.AmplitudeCone(this, spur, out leftBin, out rightBin); }
        /// <inheritdoc/>
        public override void CalculateSpurAmplitudeCone(int centerBin, out int leftBin, out int rightBin) { SpurAmplitudeCalc.AmplitudeCone(this, centerBin, out leftBin, out rightBin); }
    }
}

/*
 * Keeps the time domain samples alongside an N-tone analysis so its spectrum can be computed from
 * them, and binds the abstract hooks of the base class to injected collaborators. The constraint T
 * : VENToneFFTAnalysis<T> lets each override pass this as T, which gives providers and calculators
 * the concrete subclass type. This relies on every subclass naming itself as T, as
 * TypicalNToneAnalysis and MultipleNyquistNToneAnalysis do, because otherwise the cast yields
 * null. The FFT-based spectrum providers read TimeDomainData through IHasTimeDomainData and clone
 * it before transforming.
 */
using FFTAnalysis.Interfaces;
using System.Collections.Generic;
using FFTAnalysis.Singletons;

namespace FFTAnalysis
{
    /// <summary>
    /// This analysis is one in which we hold onto enough information to recalculate the whole analysis,
    /// by requiring the time domain data to be handed in with the constructor.
    /// </summary>
    public abstract class VENToneFFTAnalysis<T> : NToneFFTAnalysis<T>, IHasTimeDomainData where T : VENToneFFTAnalysis<T>
    {

        /// <summary>
        /// Matches the NToneFFTAnalysis argument list plus timeDomainData, which is the only
        /// argument kept here; everything else is forwarded to the base in the same order.
        /// </summary>
        public VENToneFFTAnalysis(IFrequencyTransformer frequencyTransformer,
            IAmplitudeSpectrumProvider<T> amplitudeSpectrumProvider,
            ISpectrumIteratorProvider<T> spectrumIteratorProvider,
            ISpurAmplitudeCalc<T> spurAmplitudeCalculator,
            ISpurProvider<T> spurProvider,
            ILargestSpurCalc<T> largestSpurAmplitudeCalc,
            IPerformanceSpecCalc<T> thdCalc,
            IPerformanceSpecCalc<T> inconstantErrorCalc,
            INoiseFloorCalc<T> noiseFloorCalc,
            double[] timeDomainData,
            double[] fundamentalTones,
            double fullScaleAmplitude,
            double sampleRate,
            bool isSampleDataComplex,
            bool isComplexToReal,
            Symmetries spectrumSymmetry)
            : base(frequencyTransformer,
            amplitudeSpectrumProvider,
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
        {
            // Stores the caller's array reference without copying, so the caller and this analysis
            // share one array. The assignment runs after the base constructor returns but before
            // any subclass constructor body, so subclasses that clone the amplitude spectrum in
            // their constructors already see these samples.
            TimeDomainData = timeDomainData;
        }

        /// <inheritdoc/>
        public double[] TimeDomainData { get; }

        /// <inheritdoc/>
        protected override double[] _getAmplitudeSpectrum() { return AmplitudeSpectrumProvider.GetAmplitudeSpectrum(this as T); }
        /// <inheritdoc/>
        protected override IEnumerable<int> GetSpectrumIterator() { return SpectrumIteratorProvider.GetSpectrumIterator(this as T); }
        /// <inheritdoc/>
        protected override double GetSpectralLengthInHertz() { return SpectrumIteratorProvider.GetSpectralLengthInHertz(this as T); }
        /// <inheritdoc/>
        public override double CalculateSpurAmplitude(ISpur spur) { return SpurAmplitudeCalc.CalculateSpurAmplitude(this as T, spur); }
        /// <inheritdoc/>
        public override void CalculateSpurAmplitudeCone(ISpur spur, out int leftBin, out int rightBin) { SpurAmplitudeCalc.AmplitudeCone(this as T, spur, out leftBin, out rightBin); }
        /// <inheritdoc/>
        public override void CalculateSpurAmplitudeCone(int centerBin, out int leftBin, out int rightBin) { SpurAmplitudeCalc.AmplitudeCone(this as T, centerBin, out leftBin, out rightBin); }
    }
}

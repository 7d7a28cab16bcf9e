/*
 * Concrete n-tone FFT analysis that adds no behavior of its own; it exists to close the generic
 * base over itself and pass its injected calculators, providers and spectrum settings straight
 * through to the base.
 */
namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// Passing the class itself as the type argument makes the iterator, spur, largest-spur, THD,
    /// error and noise-floor dependencies typed for this analysis.
    /// </summary>
    public class TypicalNToneAnalysis : NToneFFTAnalysis<TypicalNToneAnalysis>
    {
        /// <summary>
        /// All seventeen arguments are forwarded unchanged and in order, and the body adds no
        /// checks. thdCalc and inconstantErrorCalc share one type, so swapping them still compiles.
        /// </summary>
        public TypicalNToneAnalysis(IFrequencyTransformer frequencyTransformer, IAmplitudeSpectrumProvider amplitudeSpectrumProvider, ISpectrumIteratorProvider<TypicalNToneAnalysis> spectrumIteratorProvider, ISpurAmplitudeCalc<TypicalNToneAnalysis> spurAmplitudeCalculator, ISpurProvider<TypicalNToneAnalysis> spurProvider, IPerformanceSpecCalc<IHasSpurs> carrierWaveAmplitudeCalc, IFundamentalTonesProvider fundamentalTonesProvider, ILargestSpurCalc<TypicalNToneAnalysis> largestSpurAmplitudeCalc, IPerformanceSpecCalc<TypicalNToneAnalysis> thdCalc, IPerformanceSpecCalc<TypicalNToneAnalysis> inconstantErrorCalc, INoiseFloorCalc<TypicalNToneAnalysis> noiseFloorCalc, double fullScaleAmplitude, double sampleRate, bool isSampleDataComplex, bool isComplexToReal, Symmetries spectrumSymmetry, bool subtractNoiseFromSpurAmplitude) : base(frequencyTransformer, amplitudeSpectrumProvider, spectrumIteratorProvider, spurAmplitudeCalculator, spurProvider, carrierWaveAmplitudeCalc, fundamentalTonesProvider, largestSpurAmplitudeCalc, thdCalc, inconstantErrorCalc, noiseFloorCalc, fullScaleAmplitude, sampleRate, isSampleDataComplex, isComplexToReal, spectrumSymmetry, subtractNoiseFromSpurAmplitude)
        {
        }
    }
}

/*
 * Closes the self-referencing generic of NToneFFTAnalysis by naming itself as T. As a result,
 * every `this as T` in the base yields this object rather than null, and every provider and
 * calculator is typed to this class. It adds no behaviour of its own.
 */
namespace Raldaren.FftAnalysis
{
    public class TypicalNToneAnalysis : NToneFFTAnalysis<TypicalNToneAnalysis>
    {
        /// <summary>
        /// All sixteen arguments are forwarded unchanged and in order. The carrier-amplitude calc
        /// is typed to IHasSpurs rather than this class, so any calculator written against that
        /// interface fits here.
        /// </summary>
        public TypicalNToneAnalysis(
            IFrequencyTransformer frequencyTransformer,
            IAmplitudeSpectrumProvider amplitudeSpectrumProvider,
            ISpectrumIteratorProvider<TypicalNToneAnalysis> spectrumIteratorProvider,
            ISpurAmplitudeCalc<TypicalNToneAnalysis> spurAmplitudeCalculator,
            ISpurProvider<TypicalNToneAnalysis> spurProvider,
            IPerformanceSpecCalc<IHasSpurs> carrierWaveAmplitudeCalc,
            IFundamentalTonesProvider fundamentalTonesProvider,
            ILargestSpurCalc<TypicalNToneAnalysis> largestSpurAmplitudeCalc,
            IPerformanceSpecCalc<TypicalNToneAnalysis> thdCalc,
            IPerformanceSpecCalc<TypicalNToneAnalysis> inconstantErrorCalc,
            INoiseFloorCalc<TypicalNToneAnalysis> noiseFloorCalc,
            double fullScaleAmplitude,
            double sampleRate,
            bool isSampleDataComplex,
            bool isComplexToReal,
            Symmetries spectrumSymmetry) :
            base(
            frequencyTransformer,
            amplitudeSpectrumProvider,
            spectrumIteratorProvider,
            spurAmplitudeCalculator,
            spurProvider,
            carrierWaveAmplitudeCalc,
            fundamentalTonesProvider,
            largestSpurAmplitudeCalc,
            thdCalc,
            inconstantErrorCalc,
            noiseFloorCalc,
            fullScaleAmplitude,
            sampleRate,
            isSampleDataComplex,
            isComplexToReal,
            spectrumSymmetry) { }
    }
}

/*
 * Provides the plain concrete N-tone analysis over captured time domain data. It closes
 * VENToneFFTAnalysis on itself, so injected providers and calculators typed on
 * TypicalNToneAnalysis receive this instance, and it adds no state or behaviour.
 * DetectionNToneAnalysis and IntelligentSingleToneAnalysis derive from it, passing null
 * fundamentals and filling the fundamental tones in their own constructors.
 */
using FFTAnalysis.Interfaces;
using FFTAnalysis.Singletons;

namespace FFTAnalysis
{
    /// <summary>
    /// This is an analysis that can be used on its own without a lot of extra-ordinary functionality.
    /// </summary>
    public class TypicalNToneAnalysis : VENToneFFTAnalysis<TypicalNToneAnalysis>
    {
        /// <summary>
        /// All sixteen arguments go to the base unchanged. fundamentalTones may be null here when a
        /// subclass detects the tones itself after this constructor returns.
        /// </summary>
        public TypicalNToneAnalysis(IFrequencyTransformer frequencyTransformer,
            IAmplitudeSpectrumProvider<TypicalNToneAnalysis> amplitudeSpectrumProvider,
            ISpectrumIteratorProvider<TypicalNToneAnalysis> spectrumIteratorProvider,
            ISpurAmplitudeCalc<TypicalNToneAnalysis> spurAmplitudeCalculator,
            ISpurProvider<TypicalNToneAnalysis> spurProvider,
            ILargestSpurCalc<TypicalNToneAnalysis> largestSpurAmplitudeCalc,
            IPerformanceSpecCalc<TypicalNToneAnalysis> thdCalc,
            IPerformanceSpecCalc<TypicalNToneAnalysis> inconstantErrorCalc,
            INoiseFloorCalc<TypicalNToneAnalysis> noiseFloorCalc,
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
            timeDomainData,
            fundamentalTones,
            fullScaleAmplitude,
            sampleRate,
            isSampleDataComplex,
            isComplexToReal,
            spectrumSymmetry)
        { }
    }
}

/*
 * Extends the time-domain N-tone analysis with a count of Nyquist zones for signal chains that
 * oversample, such as a DAC. Every dependency and measurement argument passes straight to
 * VENToneFFTAnalysis, which hands spectrum, spur and noise work to the injected providers with
 * this class as their type. The only extra state is NyquistZones, fixed once in the constructor.
 * DACNToneAnalysis builds one of these as its first-Nyquist companion.
 */
using FFTAnalysis.Interfaces;
using FFTAnalysis.Singletons;

namespace FFTAnalysis
{
    /// <summary>
    /// This is used when a device is meant to remove spectral replicates via
    /// oversampling, like is common in a digital to analog signal chain.
    /// </summary>
    public class MultipleNyquistNToneAnalysis : VENToneFFTAnalysis<MultipleNyquistNToneAnalysis>, IHasMultipleNyquistZones
    {
        //the amplitude spectrum is to be interpreted in this many pieces.
        public int NyquistZones { get; }

        /// <summary>
        /// The two DAC factors are the only arguments not forwarded to the base; they are used here
        /// just to size NyquistZones.
        /// </summary>
        public MultipleNyquistNToneAnalysis(IFrequencyTransformer frequencyTransformer,
            IAmplitudeSpectrumProvider<MultipleNyquistNToneAnalysis> amplitudeSpectrumProvider,
            ISpectrumIteratorProvider<MultipleNyquistNToneAnalysis> spectrumIteratorProvider,
            ISpurAmplitudeCalc<MultipleNyquistNToneAnalysis> spurAmplitudeCalculator,
            ISpurProvider<MultipleNyquistNToneAnalysis> spurProvider,
            ILargestSpurCalc<MultipleNyquistNToneAnalysis> largestSpurAmplitudeCalc,
            IPerformanceSpecCalc<MultipleNyquistNToneAnalysis> thdCalc,
            IPerformanceSpecCalc<MultipleNyquistNToneAnalysis> inconstantErrorCalc,
            INoiseFloorCalc<MultipleNyquistNToneAnalysis> noiseFloorCalc, 
            double[] timeDomainData,
            double[] fundamentalTones,
            double fullScaleAmplitude,
            double sampleRate,
            bool isSampleDataComplex,
            bool isComplexToReal, 
            Symmetries spectrumSymmetry,
            int dacInterpolationFactor,
            int dacOversamplingRatio) : base(frequencyTransformer,  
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
        { 
            // The zone count is the product of both factors. For example, oversampling ratio 4 and
            // interpolation factor 2 give 8 zones, and a zero factor yields 0 zones.
            NyquistZones = dacOversamplingRatio * dacInterpolationFactor;
        }
    }
}

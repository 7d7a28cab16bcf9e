using FFTAnalysis.Interfaces;
using FFTAnalysis.Singletons;

namespace FFTAnalysis
{
    /// <summary>
    /// This is used when a device is meant to remove spectral replicates via
    /// oversampling, like is common in a digital to analog signal chain.
    /// </summary>
    public class DACNToneAnalysis : MultipleNyquistNToneAnalysis
    {
        // we like getting the copy of just the first Nyquist separately
        override public bool IsHalfSpectrum { get; }
        /// <summary>
        /// A second analysis sharing every input except the spectrum iterator provider rebuilt in
        /// the constructor.
        /// </summary>
        protected MultipleNyquistNToneAnalysis firstNyquist { get; }

        public DACNToneAnalysis(IFrequencyTransformer frequencyTransformer,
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
            int dacOversamplingRatio)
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
            spectrumSymmetry,
            dacInterpolationFactor,
            dacOversamplingRatio)
        {
            //modify the contiguous spectrum provider to multi nyquist subsets
            spectrumIteratorProvider = new ContiguousSpectrumIteratorProvider<MultipleNyquistNToneAnalysis>(
                0.0, (1.0 / dacOversamplingRatio));
            //and then it's not half spectrum
            IsHalfSpectrum = false;
            // just to get the first nyquists calcs for convenience
            firstNyquist = new MultipleNyquistNToneAnalysis(frequencyTransformer, amplitudeSpectrumProvider, spectrumIteratorProvider, spurAmplitudeCalculator, spurProvider, largestSpurAmplitudeCalc, thdCalc, inconstantErrorCalc, noiseFloorCalc, timeDomainData, fundamentalTones, fullScaleAmplitude, sampleRate, isSampleDataComplex, isComplexToReal, spectrumSymmetry, dacInterpolationFactor, dacOversamplingRatio);
        }

        /// <summary>
        /// These figures come from the first Nyquist region only, whereas this object's own figures
        /// use the iterator passed to the base.
        /// </summary>
        public double FirstNyquistSFDR { get { return firstNyquist.SFDR; } }
        public double FirstNyquistSINAD { get { return firstNyquist.SINAD; } }
        public double FirstNyquistSNR { get { return firstNyquist.SNR; } }
        public double FirstNyquistNSD { get { return firstNyquist.NoiseSpectralDensity; } }

    }
}

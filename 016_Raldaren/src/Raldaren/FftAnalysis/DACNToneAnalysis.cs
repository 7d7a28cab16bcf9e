using System.Linq;

namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// A MultipleNyquistNToneAnalysis which also reports the specs of the first Nyquist zone
    /// </summary>
    public class DACNToneAnalysis : MultipleNyquistNToneAnalysis
    {
        public override bool IsHalfSpectrum { get; }

        protected MultipleNyquistNToneAnalysis firstNyquist { get; }

        /// <summary>
        /// Constructor. Direct wrapper to MultipleNyquistNToneAnalysis's construcotr. 
        /// Also builds an analysis restricted to the first Nyquist zone.
        /// </summary>
        public DACNToneAnalysis(
                IFrequencyTransformer frequencyTransformer,
                IAmplitudeSpectrumProvider amplitudeSpectrumProvider,
                ISpectrumIteratorProvider<MultipleNyquistNToneAnalysis> spectrumIteratorProvider,
                ISpurAmplitudeCalc<MultipleNyquistNToneAnalysis> spurAmplitudeCalculator,
                ISpurProvider<MultipleNyquistNToneAnalysis> spurProvider,
                IPerformanceSpecCalc<IHasSpurs> carrierWaveAmplitudeCalc,
                IFundamentalTonesProvider fundamentalTonesProvider,
                ILargestSpurCalc<MultipleNyquistNToneAnalysis> largestSpurAmplitudeCalc,
                IPerformanceSpecCalc<MultipleNyquistNToneAnalysis> thdCalc,
                IPerformanceSpecCalc<MultipleNyquistNToneAnalysis> inconstantErrorCalc,
                INoiseFloorCalc<MultipleNyquistNToneAnalysis> noiseFloorCalc,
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
                spectrumSymmetry,
                dacInterpolationFactor,
                dacOversamplingRatio)
        {
            // This reassigns the parameter after the base constructor has already received the
            // original. Only firstNyquist uses the restricted range from 0 to
            // 1/dacOversamplingRatio of the spectrum; for example, a ratio of 4 gives 0 to 0.25.
            spectrumIteratorProvider = new ContiguousSpectrumIteratorProvider<MultipleNyquistNToneAnalysis>(leftBoundAsProportion: 0.0,rightBoundAsProportion: 1.0 / dacOversamplingRatio);
            IsHalfSpectrum = false;
            // The spectrum provider and all calculators are shared with this analysis. Any state
            // they cache is therefore seen by both analyses.
            firstNyquist = new MultipleNyquistNToneAnalysis(frequencyTransformer,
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
                spectrumSymmetry,
                dacInterpolationFactor,
                dacOversamplingRatio);
        }

        /// <summary>
        /// reports the SFDR desired from the first Nyquist zone
        /// </summary>
        public double FirstNyquistSFDR => firstNyquist.SFDR;

        /// <summary>
        /// reports the SINAD desired from the first Nyquist zone
        /// </summary>
        public double FirstNyquistSINAD => firstNyquist.SINAD;

        /// <summary>
        /// reports the SNR desired from the first Nyquist zone
        /// </summary>
        public double FirstNyquistSNR => firstNyquist.SNR;

        /// <summary>
        /// reports the NSD desired from the first Nyquist zone
        /// </summary>
        public double FirstNyquistNSD => firstNyquist.NoiseSpectralDensity;
    }
}

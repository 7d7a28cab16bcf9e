/*
 * Extends the N-tone analysis with a Nyquist zone count. All constructor arguments except the two
 * DAC integers go straight to the base constructor. Those two integers are used only to compute
 * NyquistZones and are not stored in any other form.
 */
namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// A IHasMultipleNyquistZones extension of the NToneFFTAnalysis class
    /// </summary>
    public class MultipleNyquistNToneAnalysis : NToneFFTAnalysis<MultipleNyquistNToneAnalysis>, IHasMultipleNyquistZones, IFFTAnalysisWrapper
    {
        #region IHasMultipleNyquistZones Members

        /// <summary>
        /// Set once in the constructor and read-only after that; nothing else in this class reads
        /// it.
        /// </summary>
        public int NyquistZones { get; }

        #endregion

        /// <summary>
        /// Constructor. Direct wrapper to NToneFFTAnalysis's construcotr. 
        /// The number of Nyquist zones is the oversampling ratio times the interpolation factor.
        /// </summary>
        public MultipleNyquistNToneAnalysis(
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
            int dacInterpolationFactor,int dacOversamplingRatio) :base(frequencyTransformer, 
                amplitudeSpectrumProvider,
                spectrumIteratorProvider,
                spurAmplitudeCalculator,
                spurProvider, 
                carrierWaveAmplitudeCalc,
                fundamentalTonesProvider,
                largestSpurAmplitudeCalc,
                thdCalc,
                inconstantErrorCalc,noiseFloorCalc,
                fullScaleAmplitude,
                sampleRate,
                isSampleDataComplex, 
                isComplexToReal, 
                spectrumSymmetry)
            {
            // Product of the two DAC factors: for example, oversampling ratio 2 and interpolation
            // factor 4 give 8 zones. Neither value is checked, so zero or negative inputs give a
            // zero or negative count. DACNToneAnalysis passes these same two values when it builds
            // its first-Nyquist analysis.
            NyquistZones = dacOversamplingRatio * dacInterpolationFactor;
            }
    }
}

/*
 * An N-tone FFT analysis that also records how many Nyquist zones its spectrum spans. Every
 * constructor argument except the two DAC factors goes to NToneFFTAnalysis. The two factors are
 * used only to compute NyquistZones.
 */
namespace DortaTor.Analysis.Fft {
	public class MultipleNyquistNToneAnalysis : NToneFFTAnalysis<MultipleNyquistNToneAnalysis>, IHasMultipleNyquistZones, IFFTAnalysisWrapper {
		/// <summary>
		/// Set once in the constructor and read-only after that.
		/// </summary>
		public int NyquistZones { get; }

		public MultipleNyquistNToneAnalysis(IFrequencyTransformer frequencyTransformer, IAmplitudeSpectrumProvider amplitudeSpectrumProvider, ISpectrumIteratorProvider<MultipleNyquistNToneAnalysis> spectrumIteratorProvider, ISpurAmplitudeCalc<MultipleNyquistNToneAnalysis> spurAmplitudeCalculator, ISpurProvider<MultipleNyquistNToneAnalysis> spurProvider, IPerformanceSpecCalc<IHasSpurs> carrierWaveAmplitudeCalc, IFundamentalTonesProvider fundamentalTonesProvider, ILargestSpurCalc<MultipleNyquistNToneAnalysis> largestSpurAmplitudeCalc, IPerformanceSpecCalc<MultipleNyquistNToneAnalysis> thdCalc, IPerformanceSpecCalc<MultipleNyquistNToneAnalysis> inconstantErrorCalc, INoiseFloorCalc<MultipleNyquistNToneAnalysis> noiseFloorCalc, double fullScaleAmplitude, double sampleRate, bool isSampleDataComplex, bool isComplexToReal, Symmetries spectrumSymmetry, bool subtractNoiseFromSpurAmplitude, int dacInterpolationFactor, int dacOversamplingRatio)

			: base(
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
					spectrumSymmetry,
					subtractNoiseFromSpurAmplitude
				) {

			// The product of the two factors, for example oversampling 2 and interpolation 4 give
			// 8 zones.
			this.NyquistZones = dacOversamplingRatio * dacInterpolationFactor;
		}
	}
}

/*
 * Runs a multi-Nyquist N-tone analysis over the whole spectrum and also holds a second analysis
 * that covers only the first Nyquist zone, whose SFDR, SINAD, SNR and noise density it exposes.
 * Both objects get the same arguments except the spectrum iterator provider, which is narrowed for
 * the second.
 */
namespace DortaTor.Analysis.Fft {
	public class DACNToneAnalysis : MultipleNyquistNToneAnalysis {
		/// <summary>
		/// Set to false in the constructor, so this analysis never reports a half spectrum.
		/// </summary>
		public override bool IsHalfSpectrum {
			get;
		}

		protected MultipleNyquistNToneAnalysis firstNyquist {
			get;
		}

		public DACNToneAnalysis(IFrequencyTransformer frequencyTransformer, IAmplitudeSpectrumProvider amplitudeSpectrumProvider, ISpectrumIteratorProvider<MultipleNyquistNToneAnalysis> spectrumIteratorProvider, ISpurAmplitudeCalc<MultipleNyquistNToneAnalysis> spurAmplitudeCalculator, ISpurProvider<MultipleNyquistNToneAnalysis> spurProvider, IPerformanceSpecCalc<IHasSpurs> carrierWaveAmplitudeCalc, IFundamentalTonesProvider fundamentalTonesProvider, ILargestSpurCalc<MultipleNyquistNToneAnalysis> largestSpurAmplitudeCalc, IPerformanceSpecCalc<MultipleNyquistNToneAnalysis> thdCalc, IPerformanceSpecCalc<MultipleNyquistNToneAnalysis> inconstantErrorCalc, INoiseFloorCalc<MultipleNyquistNToneAnalysis> noiseFloorCalc, double fullScaleAmplitude, double sampleRate, bool isSampleDataComplex, bool isComplexToReal, Symmetries spectrumSymmetry, bool subtractNoiseFromSpurAmplitude, int dacInterpolationFactor, int dacOversamplingRatio) : base(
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
				subtractNoiseFromSpurAmplitude,
				dacInterpolationFactor,
				dacOversamplingRatio) {

				// The base constructor has already received the caller's provider, so this new
				// value reaches only firstNyquist. Example: oversampling ratio 4 gives bounds 0 to
				// 0.25, which for a real spectrum of length 1024 is bins 0 to 128.
				spectrumIteratorProvider = new ContiguousSpectrumIteratorProvider<MultipleNyquistNToneAnalysis>(0.0, 1.0/dacOversamplingRatio);

				this.IsHalfSpectrum = false;
				// The calculator instances are shared with the base object, so any state they keep
				// is shared by the full-spectrum and first-zone analyses.
				this.firstNyquist = new MultipleNyquistNToneAnalysis(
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
					subtractNoiseFromSpurAmplitude,
					dacInterpolationFactor,
					dacOversamplingRatio);
			}

		/// <summary>
		/// These four properties read from the first-zone object, not from this one.
		/// </summary>
		public double FirstNyquistSFDR {
			get { return this.firstNyquist.SFDR; }
		}

		public double FirstNyquistSINAD {
			get { return this.firstNyquist.SINAD; }
		}

		public double FirstNyquistSNR {
			get { return this.firstNyquist.SNR; }
		}

		public double FirstNyquistNSD {
			get { return this.firstNyquist.NoiseSpectralDensity; }
		}
	}
}

/*
 * Adds a raw amplitude and its dBFS value to an AmplitudelessSpur, both computed once by the
 * analysis in the constructor. Build returns a SpurWithDBc when the analysis implements
 * IHasKnownCarrierWave, and a plain Spur otherwise.
 */
namespace DortaTor.Analysis.Fft {
	public class Spur : AmplitudelessSpur{
		public double AmplitudeRaw { get; }
		public double AmplitudeDBFS { get; }

		public Spur(ISpur previous, IFFTAnalysisWrapper fftAnalysis) : base(previous) {
			AmplitudeRaw = fftAnalysis.CalculateSpurAmplitude(previous);
			AmplitudeDBFS = fftAnalysis.ConvertRawAmplitudeToDBFS(AmplitudeRaw);
		}

		public Spur(IFFTAnalysisWrapper fftAnalysis, double frequency, string label, SpurTypes type) : base(fftAnalysis, frequency, label, type) {
			// The base constructor has already set the frequency, bins and cone, which this
			// amplitude call receives through this.
			AmplitudeRaw = fftAnalysis.CalculateSpurAmplitude(this);
			AmplitudeDBFS = fftAnalysis.ConvertRawAmplitudeToDBFS(AmplitudeRaw);
		}

		public static Spur Build(ISpur previous, IFFTAnalysisWrapper fftAnalysis) {
			IHasKnownCarrierWave knownCarrierWaveAnalysis = fftAnalysis as IHasKnownCarrierWave;
			if (knownCarrierWaveAnalysis != null) {
				return new SpurWithDBc(previous, knownCarrierWaveAnalysis);
			}
			return new Spur(previous, fftAnalysis);
		}
	}
}

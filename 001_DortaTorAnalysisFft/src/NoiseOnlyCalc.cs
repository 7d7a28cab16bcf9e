namespace DortaTor.Analysis.Fft {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Estimates noise floor by averaging all spectral data that is NOT DC.
	/// All other data is considered noise.
	/// </summary>
	public class NoiseOnlyCalc<T> : BaseNoiseFloorCalc<T> where T : IFFTAnalysisWrapper {

		/// <summary>
		/// A temporary DC spur is built so that only the DC bins are excluded from the noise.
		/// </summary>
		protected override System.Collections.Generic.List<System.Tuple<int, double>> GetSilencedBins(T fftAnalysis) {
			return SpectralAnalysis.SilenceBins(new ISpur[] { new AmplitudelessSpur(fftAnalysis, fftAnalysis.DCFrequency, "Temp DC Spur", SpurTypes.DC) },
				fftAnalysis.AmplitudeSpectrum);
		}
	}


}

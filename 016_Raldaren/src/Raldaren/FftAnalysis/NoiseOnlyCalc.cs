/*
 * Noise floor calculation that notches only a temporary DC spur at the analysis's DC frequency, so
 * every other tone stays in the noise sum.
 */
using System;
using System.Collections.Generic;

namespace Raldaren.FftAnalysis {
	public class NoiseOnlyCalc<T> : BaseNoiseFloorCalc<T> where T : IFFTAnalysisWrapper {
		protected override List<Tuple<int, double>> GetSilencedBins(T fftAnalysis) {
			return SpectralAnalysis.SilenceBins(new ISpur[] { new AmplitudelessSpur(fftAnalysis, fftAnalysis.DCFrequency, "Temp DC Spur", SpurTypes.DC) }, fftAnalysis.AmplitudeSpectrum);
		}
	}
}

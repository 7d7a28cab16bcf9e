/*
 * Gives the noise floor base class the bins that SilenceBins returns for the analysis's
 * amplitudeless spurs, so that spur bins count as notched.
 */
using System;
using System.Collections.Generic;

namespace Raldaren.FftAnalysis {
	public class AverageBinNoiseFloorCalc<T> : BaseNoiseFloorCalc<T> where T : IHasSpurs {
		protected override List<Tuple<int, double>> GetSilencedBins(T fftAnalysis) {
			return SpectralAnalysis.SilenceBins(fftAnalysis.SpursWithoutAmplitudes, fftAnalysis.AmplitudeSpectrum);
		}
	}
}

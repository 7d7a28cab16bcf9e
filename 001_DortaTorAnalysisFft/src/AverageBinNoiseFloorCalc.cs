namespace DortaTor.Analysis.Fft {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Estimates noise floor by averaging all spectral data that is not part of the signal of interest.
	/// The SoI includes all spurs, DC, and any harmonics. All other data is considered noise.
	/// </summary>
	public class AverageBinNoiseFloorCalc<T> : BaseNoiseFloorCalc<T> where T : IHasSpurs
	{
		/// <summary>
		/// Zeroes every bin of every spur, including harmonics and DC, before the noise is summed.
		/// </summary>
		protected override List<Tuple<int, double>> GetSilencedBins(T fftAnalysis) {
			return SpectralAnalysis.SilenceBins(fftAnalysis.SpursWithoutAmplitudes, fftAnalysis.AmplitudeSpectrum);
		}
	}
}

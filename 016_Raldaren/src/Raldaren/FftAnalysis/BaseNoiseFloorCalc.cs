/*
 * Computes and caches three noise figures for one analysis: total noise amplitude, average noise
 * per bin, and noise spectral density in dBFS. Each getter calls DoCalculations when its own value
 * is zero or a different analysis is passed, and that call refreshes all three values and the
 * cached analysis together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Raldaren.FftAnalysis {
	public abstract class BaseNoiseFloorCalc<T> : INoiseFloorCalc<T> where T : IFFTAnalysisWrapper {
		protected abstract List<Tuple<int, double>> GetSilencedBins(T fftAnalysis);

		private double totalNoiseAmplitude { get; set; }
		private double avgBinNoise { get; set; }
		private double nsd { get; set; }

		private T cache { get; set; }

		public double GetTotalNoiseAmplitude(T fftAnalysis) {
			// Equals is called on the argument, so a null fftAnalysis throws here rather than
			// being cached.
			if (0 == totalNoiseAmplitude || !fftAnalysis.Equals(cache)) {
				DoCalculations(fftAnalysis);
			}
			return totalNoiseAmplitude;
		}

		public double GetNoiseFloorAtBin(T fftAnalysis, uint binLocation) {
			if (0 == avgBinNoise || !fftAnalysis.Equals(cache)) {
				DoCalculations(fftAnalysis);
			}
			return avgBinNoise;
		}

		public double GetNoiseSpectralDensity(T fftAnalysis) {
			if (0 == nsd|| !fftAnalysis.Equals(cache)) {
				DoCalculations(fftAnalysis);
			}
			return nsd;
		}

		private void DoCalculations(T fftAnalysis) {
			double totalNotchedAmplitude = 0;
			List<Tuple<int, double>> silenced = GetSilencedBins(fftAnalysis);

			foreach (int i in fftAnalysis.SpectrumIterator) {
				totalNotchedAmplitude += fftAnalysis.GetBinValue(i);
			}
			// The bin sum above is taken between silencing and restoring, so the notched bins are
			// left out of it. RestoreBins returns how many bins were notched.
			int totalBinsNotched = SpectralAnalysis.RestoreBins(silenced, fftAnalysis.AmplitudeSpectrum);
			// Example: 50000 Hz of spectrum at 100 Hz per bin gives 1 + 500 = 501 bins. With 11
			// bins notched, the sum is divided by 490, and that average is scaled back up to all
			// 501 bins.
			var totalBinsAvailable = 1 + (int)(fftAnalysis.SpectralLengthInHertz / fftAnalysis.BinWidth);

			avgBinNoise = totalNotchedAmplitude / (totalBinsAvailable - totalBinsNotched);
			totalNoiseAmplitude = avgBinNoise * totalBinsAvailable;

			nsd = fftAnalysis.ConvertRawAmplitudeToDBFS(totalNoiseAmplitude / fftAnalysis.SpectralLengthInHertz);

			cache = fftAnalysis;
		}
	}
}

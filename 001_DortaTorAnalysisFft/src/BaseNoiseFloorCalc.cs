/*
 * Computes three noise figures from one pass over an analysis's spectrum and keeps them until a
 * different analysis is passed in. Each public getter checks its own field and the weakly held
 * last analysis, and calls DoCalculations when either does not match; one run of DoCalculations
 * fills all three fields. Subclasses choose which bins GetSilencedBins silences before the sum.
 * The value RestoreBins returns is then subtracted from the bin count used to form the per-bin
 * average.
 */
namespace DortaTor.Analysis.Fft {
	using System;
	using System.Collections.Generic;


	public abstract class BaseNoiseFloorCalc<T> : INoiseFloorCalc<T> where T : IFFTAnalysisWrapper {

		/// <summary>
		/// Holds the last analysis weakly, so the cache does not keep it alive; once it is
		/// collected Target is null and, with reference equality, the next call recomputes.
		/// </summary>
		private WeakReference cache = new WeakReference(null);

		private double? totalNoiseAmplitude;
		private double? avgBinNoise;
		private double? nsd;

		protected abstract List<Tuple<int, double>> GetSilencedBins(T fftAnalysis);

		public double GetTotalNoiseAmplitude(T fftAnalysis) {
			if (!this.totalNoiseAmplitude.HasValue || !fftAnalysis.Equals(this.cache.Target)) {
				this.DoCalculations(fftAnalysis);
			}
			return this.totalNoiseAmplitude.GetValueOrDefault();
		}
		/// <summary>
		/// Every binLocation gets the same per-bin average.
		/// </summary>
		public double GetNoiseFloorAtBin(T fftAnalysis, uint binLocation) {
			if (!this.avgBinNoise.HasValue || !fftAnalysis.Equals(this.cache.Target)) {
				this.DoCalculations(fftAnalysis);
			}
			return this.avgBinNoise.GetValueOrDefault();
		}
		public double GetNoiseSpectralDensity(T fftAnalysis) {
			if (!this.nsd.HasValue || !fftAnalysis.Equals(this.cache.Target)) {
				this.DoCalculations(fftAnalysis);
			}
			return this.nsd.GetValueOrDefault();
		}

		private void DoCalculations(T fftAnalysis) {
			var totalNoisePower = 0.0;

			// Silencing happens before the sum so the chosen bins do not add to the noise power,
			// and RestoreBins takes the list that SilenceBins returned.
			var silencedBins = this.GetSilencedBins(fftAnalysis);

			foreach (var bin in fftAnalysis.SpectrumIterator) {
				totalNoisePower += fftAnalysis.GetBinValue(bin);
			}

			var totalSilenced = SpectralAnalysis.RestoreBins(silencedBins, fftAnalysis.AmplitudeSpectrum);
			// Example: SpectralLengthInHertz 1000 and BinWidth 10 give 1 + 100 = 101 bins.
			var numAnalyzedBins = 1 + (int)(fftAnalysis.SpectralLengthInHertz / fftAnalysis.BinWidth);

			totalNoisePower /= fftAnalysis.WindowScaleCompensation;

			// account for any silenced bins so they aren't included in the totalNoiseAmplitude

			this.avgBinNoise = totalNoisePower / (numAnalyzedBins - totalSilenced);
			this.totalNoiseAmplitude = this.avgBinNoise * numAnalyzedBins;

			// The density is the total divided by the span in hertz, converted to dBFS by the
			// analysis.
			this.nsd = fftAnalysis.ConvertRawAmplitudeToDBFS(this.totalNoiseAmplitude.Value / fftAnalysis.SpectralLengthInHertz);

			this.cache.Target = fftAnalysis;
		}
	}
}

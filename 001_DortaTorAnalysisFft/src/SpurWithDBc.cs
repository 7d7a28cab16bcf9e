using System;

namespace DortaTor.Analysis.Fft {
	/// <summary>
	/// A read-only class that represents a frequency component of an FFT (spur).
	/// </summary>
	public class SpurWithDBc : Spur {
		public double AmplitudeDBc { get; }

		public SpurWithDBc(ISpur previous, IHasKnownCarrierWave fftAnalysis) : base(previous, fftAnalysis) {
			AmplitudeDBc = fftAnalysis.ConvertRawAmplitudeToDBc(AmplitudeRaw);
		}

		public override string ToString() {
			// Frequency is rounded to whole MHz, and AmplitudeDBFS is printed unrounded.
			return Label + "  " + Math.Round(Frequency / 1e6) + "MHz at " + CenterBin + ",  " + AmplitudeDBFS;
		}
	}
}

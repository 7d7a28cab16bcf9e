/*
 * Extends the harmonic spur list with DAC image spurs. For each fundamental in each Nyquist zone
 * after the first, it adds spurs at +F and -F, each shifted by the zone index times SampleRate /
 * NyquistZones and then folded through TransformFrequency.
 */
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Analysis.Fft {
	public class DACHarmonicBandProvider<T> : HarmonicSpurProvider<T> where T : IHasMultipleNyquistZones, IHasSpurs{
		public DACHarmonicBandProvider(int maxSpurOrder) : base(maxSpurOrder) { }

		public override ISpur[] GetBands(T fftAnalysis) {
			double[] fundamentals = fftAnalysis.UntransformedFundamentalTones;
			List<ISpur> retVal = new List<ISpur>(base.GetBands(fftAnalysis));
			for (int i = 1; i < fftAnalysis.NyquistZones; i++) {
				for (int j = 0; j < fundamentals.Length; j++) {
					// Example with SampleRate 100, two zones and F1 = 10: zone i = 1 gives 10 + 50
					// = 60 labeled "F1, Nyq 2" and -10 + 50 = 40 labeled "-F1, Nyq 2", before
					// transforming.
					retVal.Add(new AmplitudelessSpur(fftAnalysis, fftAnalysis.TransformFrequency(fundamentals[j] + i * fftAnalysis.SampleRate / fftAnalysis.NyquistZones), "F" + (1 + j) + ", Nyq " + (i + 1), SpurTypes.Image));
					retVal.Add(new AmplitudelessSpur(fftAnalysis, fftAnalysis.TransformFrequency(-fundamentals[j] + i * fftAnalysis.SampleRate / fftAnalysis.NyquistZones),  "-F" + (1 + j) + ", Nyq " + (i + 1), SpurTypes.Image));
				}
			}
			return retVal.ToArray();
		}
	}
}

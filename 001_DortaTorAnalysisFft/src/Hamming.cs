/*
 * Applies a Hamming window, 0.54 − 0.46·cos, in place to real samples or interleaved complex pairs
 * and reports its constants. The builder constructor sets the builder's spreading radius to 1, the
 * same value the property returns.
 */
namespace DortaTor.Analysis.Fft {
    using System;

    public class Hamming : WindowingRoutineBase {
		public Hamming(FourierAnalysisBuilder builder) {
            builder.SpectralSpreadingRadius(1U);
        }

        public Hamming() { }

        public override string Name {
			get { return "Hamming"; }
		}

		public override UInt32 SpectralSpreadingRadius {
			get { return 1U; }
		}

		public override Double CoherentGainLinear {
			// Equals the constant term 0.54, the window's mean.
			get { return 0.54; }
		}

		public override Double EquivalentNoiseBandwidth {
			// Noise bandwidth in bins.
			get { return 1.362826; }
		}

		protected override void DoApplyWindow(double[] sampleData, int length, bool isComplex, bool useCgScale) {
			var scalefactor = GetScaleFactor(useCgScale);
			var n = isComplex ? length / 2 : length;
			// Step 2π/n gives periodic sampling, from 0 to 2π(n−1)/n.
			var inc = WindowingRoutineBase.TwoPI / (n);
			var current = 0.0;
			if (isComplex) {
				for (var k = 0; k < n; k++) {
					// The edge weight is 0.54 − 0.46 = 0.08, not zero, and the centre weight at π
					// is 1.0, before scalefactor.
					var windowed = (0.54 - 0.46 * Math.Cos(current)) * scalefactor;
					sampleData[2 * k] *= windowed;
					sampleData[2 * k + 1] *= windowed;
					current += inc;
				}
			} else {
				for (var k = 0; k < n; k++) {
					sampleData[k] *= (0.54 - 0.46 * Math.Cos(current)) * scalefactor;
					current += inc;
				}
			}
		}
    }
}

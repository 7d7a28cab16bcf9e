/*
 * Applies the exact Blackman window, a three-term cosine sum, in place to real samples or
 * interleaved complex pairs and reports its constants. The builder constructor sets the builder's
 * spreading radius to 2, the same value the property returns.
 */
namespace DortaTor.Analysis.Fft {
    using System;

    public class ExactBlackman : WindowingRoutineBase {
		public ExactBlackman(FourierAnalysisBuilder builder) {
            builder.SpectralSpreadingRadius(2U);
        }

        public ExactBlackman() { }

		public override string Name {
			get { return "ExactBlackman"; }
		}

		public override UInt32 SpectralSpreadingRadius {
			get { return 2U; }
		}

		public override Double CoherentGainLinear {
			// Matches the constant cosine term, the mean of the unscaled window.
			get { return 0.42659071367; }
		}

		public override Double EquivalentNoiseBandwidth {
			// Noise bandwidth in bins.
			get { return 1.693699; }
		}

		protected override void DoApplyWindow(double[] sampleData, int length, bool isComplex, bool useCgScale) {
			var scalefactor = GetScaleFactor(useCgScale);
			var n = isComplex ? length / 2 : length;
			// Step 2π/n gives periodic sampling: angles run from 0 to 2π(n−1)/n.
			var inc = WindowingRoutineBase.TwoPI / (n);
			var current = 0.0;
			// Complex data has n = length/2 pairs, and both doubles of a pair get the same weight.
			if (isComplex) {
				for (var k = 0; k < n; k++) {
					// The edge weight at angle 0 is about 0.0069, not zero, and at π the three
					// terms add to about 1.0 before scalefactor.
					var windowed = (0.42659071367153906 - 0.49656061908856405 * Math.Cos(1 * current) + 0.07684866723989682 * Math.Cos(2 * current)) * scalefactor;
					sampleData[2 * k] *= windowed;
					sampleData[2 * k + 1] *= windowed;
					current += inc;
				}
			} else {
				for (var k = 0; k < n; k++) {
					sampleData[k] *= (0.42659071367153906 - 0.49656061908856405 * Math.Cos(1 * current) + 0.07684866723989682 * Math.Cos(2 * current)) * scalefactor;
					current += inc;
				}
			}
		}
    }
}

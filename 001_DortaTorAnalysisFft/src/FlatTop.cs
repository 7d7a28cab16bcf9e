/*
 * Applies a five-term flat-top window in place to real samples or interleaved complex pairs and
 * reports its constants. The builder constructor sets the builder's spreading radius to 4, the
 * same value the property returns. The coherent gain is the lowest among these windows and the
 * noise bandwidth the widest.
 */
namespace DortaTor.Analysis.Fft {
    using System;

    public class FlatTop : WindowingRoutineBase {
		public FlatTop(FourierAnalysisBuilder builder) {
            builder.SpectralSpreadingRadius(4U);
        }

        public FlatTop() { }

		public override string Name {
			get { return "FlatTop"; }
		}

		public override UInt32 SpectralSpreadingRadius {
			get { return 4U; }
		}

		public override Double CoherentGainLinear {
			// Equals the constant cosine term, the mean of the unscaled window.
			get { return 0.215578948; }
		}

		public override Double EquivalentNoiseBandwidth {
			// Noise bandwidth in bins, about 3.77.
			get { return 3.770246506303; }
		}

		protected override void DoApplyWindow(double[] sampleData, int length, bool isComplex, bool useCgScale) {
			var scalefactor = GetScaleFactor(useCgScale);
			var n = isComplex ? length / 2 : length;
			// Step 2π/n makes the sampling periodic, ending at 2π(n−1)/n.
			var inc = WindowingRoutineBase.TwoPI / (n);
			var current = 0.0;
			// Complex data holds length/2 pairs, and each pair shares one weight.
			if (isComplex) {
				for (var k = 0; k < n; k++) {
					// Weights can be slightly negative near the edges: at angle 0 the sum is about
					// −0.0004. At π the terms add to about 1.0 before scalefactor.
					var windowed = (0.215578948 - 0.41663158 * Math.Cos(1 * current) + 0.277263158 * Math.Cos(2 * current) - 0.083578947 * Math.Cos(3 * current) + 0.006947368 * Math.Cos(4 * current)) * scalefactor;
					sampleData[2 * k] *= windowed;
					sampleData[2 * k + 1] *= windowed;
					current += inc;
				}
			} else {
				for (var k = 0; k < n; k++) {
					sampleData[k] *= (0.215578948 - 0.41663158 * Math.Cos(1 * current) + 0.277263158 * Math.Cos(2 * current) - 0.083578947 * Math.Cos(3 * current) + 0.006947368 * Math.Cos(4 * current)) * scalefactor;
					current += inc;
				}
			}
		}
    }
}

/*
 * Applies a five-term low-sidelobe cosine window in place to real samples or interleaved complex
 * pairs and reports its constants. The builder constructor sets the builder's spreading radius to
 * 4, the same value the property returns.
 */
namespace DortaTor.Analysis.Fft {
    using System;

    public class LowSidelobe : WindowingRoutineBase {
		public LowSidelobe(FourierAnalysisBuilder builder) {
            builder.SpectralSpreadingRadius(4U);
        }

        public LowSidelobe() { }

		public override string Name {
			get { return "LowSidelobe"; }
		}

		public override UInt32 SpectralSpreadingRadius {
			get { return 4U; }
		}

		public override Double CoherentGainLinear {
			// Equals the constant cosine term, the mean of the unscaled window.
			get { return 0.323215218; }
		}

		public override Double EquivalentNoiseBandwidth {
			// Noise bandwidth in bins.
			get { return 2.215350782519; }
		}

		protected override void DoApplyWindow(double[] sampleData, int length, bool isComplex, bool useCgScale) {
			var scalefactor = GetScaleFactor(useCgScale);
			var n = isComplex ? length / 2 : length;
			// Step 2π/n gives periodic sampling, ending at 2π(n−1)/n.
			var inc = WindowingRoutineBase.TwoPI / (n);
			var current = 0.0;
			// Complex data holds length/2 pairs, and each pair shares one weight.
			if (isComplex) {
				for (var k = 0; k < n; k++) {
					// At angle 0 the terms nearly cancel, leaving about 0.00002; at π they add to
					// about 1.0 before scalefactor.
					var windowed = (0.323215218 - 0.471492057 * Math.Cos(1 * current) + 0.17553428 * Math.Cos(2 * current) - 0.028497078 * Math.Cos(3 * current) + 0.001261367 * Math.Cos(4 * current)) * scalefactor;
					sampleData[2 * k] *= windowed;
					sampleData[2 * k + 1] *= windowed;
					current += inc;
				}
			} else {
				for (var k = 0; k < n; k++) {
					sampleData[k] *= (0.323215218 - 0.471492057 * Math.Cos(1 * current) + 0.17553428 * Math.Cos(2 * current) - 0.028497078 * Math.Cos(3 * current) + 0.001261367 * Math.Cos(4 * current)) * scalefactor;
					current += inc;
				}
			}
		}
    }
}

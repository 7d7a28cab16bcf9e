/*
 * Applies a four-term Blackman-Harris window in place, to real samples or to interleaved complex
 * pairs, and reports the window's constants to the base class. The builder constructor sets the
 * builder's spreading radius to 3, the same value the property returns.
 */
namespace DortaTor.Analysis.Fft {
    using System;

    public class BlackmanHarrisFourTap : WindowingRoutineBase {
        public BlackmanHarrisFourTap(FourierAnalysisBuilder builder) {
            builder.SpectralSpreadingRadius(3U);
        }

        public BlackmanHarrisFourTap() { }

        public override string Name {
            get { return "BlackmanHarrisFourTap"; }
        }

        public override UInt32 SpectralSpreadingRadius {
            get { return 3U; }
        }

        public override Double CoherentGainLinear {
            // Equals the constant cosine term, which is the window's mean over one period.
            get { return 0.35875; }
        }

        public override Double EquivalentNoiseBandwidth {
            // Noise bandwidth in bins.
            get { return 2.004353; }
        }

        protected override void DoApplyWindow(double[] sampleData, int length, bool isComplex, bool useCgScale) {
            var scalefactor = GetScaleFactor(useCgScale);
            var n = isComplex ? length / 2 : length;
            // The step is 2π/n, so the angles are 0 to 2π(n−1)/n and the window is periodic.
            // Example: n = 4 gives 0, π/2, π and 3π/2.
            var inc = WindowingRoutineBase.TwoPI / (n);
            var current = 0.0;
            // For complex data length counts doubles, so 8 doubles are 4 pairs and the real and
            // imaginary part of each pair get the same weight.
            if (isComplex) {
                for (var k = 0; k < n; k++) {
                    // At angle 0 the weight is about 0.00006, and at π it is 0.35875 + 0.48829 +
                    // 0.14128 + 0.01168 = 1.0, before scalefactor.
                    var windowed = (0.35875 - 0.48829 * Math.Cos(current) + 0.14128 * Math.Cos(2 * current) - 0.01168 * Math.Cos(3 * current)) * scalefactor;
                    sampleData[2 * k] *= windowed;
                    sampleData[2 * k + 1] *= windowed;
                    current += inc;
                }
            } else {
                for (var k = 0; k < n; k++) {
                    sampleData[k] *= (0.35875 - 0.48829 * Math.Cos(current) + 0.14128 * Math.Cos(2 * current) - 0.01168 * Math.Cos(3 * current)) * scalefactor;
                    current += inc;
                }
            }
        }
    }
}

/*
 * Applies a seven-term Blackman-Harris window in place to real samples or interleaved complex
 * pairs and reports its spreading radius, coherent gain and noise bandwidth. The builder
 * constructor sets the builder's spreading radius to 6, the same value the property returns. Seven
 * terms give a wider main lobe than the four-term window, which is why the radius is larger.
 */
namespace DortaTor.Analysis.Fft {
    using System;

    public class BlackmanHarrisSevenTap : WindowingRoutineBase {
        public BlackmanHarrisSevenTap(FourierAnalysisBuilder builder) {
            builder.SpectralSpreadingRadius(6U);
        }

        public BlackmanHarrisSevenTap() { }

        public override string Name {
            get { return "BlackmanHarrisSevenTap"; }
        }

        public override UInt32 SpectralSpreadingRadius {
            get { return 6U; }
        }

        public override Double CoherentGainLinear {
            // Equals the constant cosine term, the mean of the unscaled window over one period.
            get { return 0.27105140069342415; }
        }

        public override Double EquivalentNoiseBandwidth {
            // Noise bandwidth in bins.
            get { return 2.631905; }
        }

        protected override void DoApplyWindow(double[] sampleData, int length, bool isComplex, bool useCgScale) {
            var scalefactor = GetScaleFactor(useCgScale);
            var n = isComplex ? length / 2 : length;
            // Step 2π/n makes the window periodic: the last sample sits at 2π(n−1)/n, not at 2π.
            var inc = WindowingRoutineBase.TwoPI / (n);
            var current = 0.0;
            // Complex data holds n = length/2 pairs, and both doubles of a pair are multiplied by
            // the same weight.
            if (isComplex) {
                for (var k = 0; k < n; k++) {
                    // The signed terms cancel at angle 0, leaving a weight of about zero; at π all
                    // terms add to about 1.0, so the centre sample keeps full size before
                    // scalefactor.
                    var windowed = (0.27105140069342415 - 0.43329793923448606 * Math.Cos(1 * current) + 0.21812299954311062 * Math.Cos(2 * current) - 0.0659254463880309 * Math.Cos(3 * current) + 0.010811742098372268 * Math.Cos(4 * current) - 0.0007765848252250934 * Math.Cos(5 * current) + 1.3887217350903198E-05 * Math.Cos(6 * current)) * scalefactor;
                    sampleData[2 * k] *= windowed;
                    sampleData[2 * k + 1] *= windowed;
                    current += inc;
                }
            } else {
                for (var k = 0; k < n; k++) {
                    sampleData[k] *= (0.27105140069342415 - 0.43329793923448606 * Math.Cos(1 * current) + 0.21812299954311062 * Math.Cos(2 * current) - 0.0659254463880309 * Math.Cos(3 * current) + 0.010811742098372268 * Math.Cos(4 * current) - 0.0007765848252250934 * Math.Cos(5 * current) + 1.3887217350903198E-05 * Math.Cos(6 * current)) * scalefactor;
                    current += inc;
                }
            }
        }
    }
}

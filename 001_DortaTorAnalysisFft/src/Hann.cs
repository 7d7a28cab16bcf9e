/*
 * Applies a Hann window, 0.5·(1 − cos), in place to real samples or interleaved complex pairs and
 * reports its constants. The builder constructor sets the builder's spreading radius to 1, the
 * same value the property returns.
 */
namespace DortaTor.Analysis.Fft {
    using System;

    public class Hann : WindowingRoutineBase {
        public Hann(FourierAnalysisBuilder builder) {
            builder.SpectralSpreadingRadius(1U);
        }

        public Hann() { }

        public override string Name {
            get { return "Hann"; }
        }

        public override UInt32 SpectralSpreadingRadius {
            get { return 1U; }
        }

        public override Double CoherentGainLinear {
            // Equals the constant term 0.5, the mean of the window.
            get { return 0.5; }
        }

        public override Double EquivalentNoiseBandwidth {
            // Noise bandwidth of 1.5 bins.
            get { return 1.5; }
        }

        protected override void DoApplyWindow(double[] sampleData, int length, bool isComplex, bool useCgScale) {
            var scalefactor = GetScaleFactor(useCgScale);
            var n = isComplex ? length / 2 : length;
            // Step 2π/n makes the window periodic. Example: n = 4 gives weights 0, 0.5, 1 and 0
            // before scaling.
            var inc = WindowingRoutineBase.TwoPI / (n);
            var current = 0.0;
            // Complex data holds length/2 pairs, and both doubles of a pair get the same weight.
            if (isComplex) {
                for (var k = 0; k < n; k++) {
                    // The first sample of every buffer is multiplied by zero, since cos(0) = 1.
                    var windowed = 0.5 * (1 - Math.Cos(current)) * scalefactor;
                    sampleData[2 * k] *= windowed;
                    sampleData[2 * k + 1] *= windowed;
                    current += inc;
                }
            } else {
                for (var k = 0; k < n; k++) {
                    sampleData[k] *= 0.5 * (1 - Math.Cos(current)) * scalefactor;

                    current += inc;
                }
            }
        }
    }
}

/*
 * Multiplies sample data in place by a four-term cosine window, and constructing it also sets the
 * builder's spectral spreading radius to 4.
 */
using System;
using static System.Math;

namespace Raldaren.FftAnalysis
{
    /// <summary>
    /// The Blackman-Harris Four-tap FFT. Sets SpectralSpreadingRadius to 4 in the FFT analysis.
    /// </summary>
    public class BlackmanHarrisFourTap : IWindowingRoutine
    {
        public BlackmanHarrisFourTap(FourierAnalysisBuilder builder)
        {
            builder.SpectralSpreadingRadius(4);
        }
        public void ApplyWindow(double[] sampleData, bool isComplex)
        {
            // Complex data is stored as interleaved real and imaginary pairs, so only half the
            // array holds samples; for example, 8 doubles give 4 samples.
            var halfLength = isComplex ? sampleData.Length / 2 : sampleData.Length;
            var FIIinverse = 2.0 * PI / halfLength;
            for (int i = 0; i < halfLength; i++)
            {
                var windowValue = (0.35875 - (0.48829 * Cos(i * FIIinverse)) + (0.14128 * Cos(2 * i * FIIinverse)) - (0.01168 * Cos(3 * i * FIIinverse))) * 1.96888618705858;
                if (isComplex)
                {
                    // Both parts of a complex sample get the same weight.
                    sampleData[2 * i] *= windowValue;
                    sampleData[(2 * i) + 1] *= windowValue;
                }
                else
                    sampleData[i] *= windowValue;
            }
        }
    }
}

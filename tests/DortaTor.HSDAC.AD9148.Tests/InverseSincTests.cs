using System;
using System.Linq;
using DortaTor.HSDAC.AD9148;
using Xunit;

namespace DortaTor.HSDAC.AD9148.Tests
{
    /// <summary>The inverse-sinc coefficients as a caller asks for them: initialize, calculate, terminate.</summary>
    public class InverseSincTests : IDisposable
    {
        public InverseSincTests()
        {
            InverseSincInterface.Initialize();
        }

        public void Dispose()
        {
            InverseSincInterface.Terminate();
        }

        [Fact]
        public void TheCoefficientsFlattenTheDacRolloffOverTheBandBelowTheUpperEdge()
        {
            double[,] coefficients = InverseSincInterface.CalculateCoefficients(3e9, 1.5e9, 8,
                out double[] x, out double[] rolloff, out double[] compensatedX, out double[] compensated);

            // complex taps (the band is not centred on 0 Hz), the band ending at the upper edge
            Assert.Equal(2, coefficients.GetLength(0));
            Assert.Equal(15, coefficients.GetLength(1));
            Assert.Contains(Enumerable.Range(0, 15), n => Math.Abs(coefficients[1, n]) > 1e-3);
            Assert.Equal(1.5e9, x.Last(), 0);
            Assert.Equal(x, compensatedX);
            Assert.Equal(x.Length, rolloff.Length);

            // sin(x)/x falls by 1.5 dB over the band (-3.9 dB at fdac/2); compensated, it is flat within 0.05 dB
            Assert.Equal(-3.92, rolloff.Min(), 2);
            Assert.True(rolloff.Max() - rolloff.Min() > 1.4);
            Assert.True(compensated.Max() - compensated.Min() < 0.05);
            Assert.Equal(rolloff.Min(), compensated.Average(), 1);
        }

        [Fact]
        public void AnInterpolationOutsideTwoToTwentyFourIsRefused()
        {
            var e = Assert.Throws<Exception>(() => InverseSincInterface.CalculateCoefficients(3e9, 1.5e9, 32, out _, out _, out _, out _));
            Assert.Equal("No data was returned from the MATLAB DLL", e.Message);
        }
    }
}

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
        public void TheCoefficientsComeAsRealAndImaginaryRowsAndEachResponseAsItsPointsAndValues()
        {
            double[,] coefficients = InverseSincInterface.CalculateCoefficients(3e9, 1.5e9, 8,
                out double[] x, out double[] rolloff, out double[] compensatedX, out double[] compensated);

            // The library hands the taps as two row vectors, the x of each response as a row and its values as a column.
            Assert.Equal(2, coefficients.GetLength(0));
            Assert.True(coefficients.GetLength(1) > 1);
            Assert.Contains(Enumerable.Range(0, coefficients.GetLength(1)), n => coefficients[1, n] != 0);
            Assert.True(x.Length > 1);
            Assert.Equal(x.Length, rolloff.Length);
            Assert.Equal(compensatedX.Length, compensated.Length);
        }

        [Fact]
        public void ASettingThatTheLibraryGivesNoDataForIsReported()
        {
            var e = Assert.Throws<Exception>(() => InverseSincInterface.CalculateCoefficients(3e9, 1.5e9, 32, out _, out _, out _, out _));
            Assert.Equal("No data was returned from the MATLAB DLL", e.Message);
        }
    }
}

/*
 * Checks that a second Analyze call replaces the first: only [1,0,0,9] counts, giving 1+0+0+9 = 10
 * hits and two zero bins, not the first run's 6 and one.
 */
using DortaTor.Csa.Analysis;
using DortaTor.Csa.Analysis.Enumerations;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class HistogramAnalysisTests
    {
        [Fact]
        public void ASecondHistogramReplacesTheResultsOfTheFirst()
        {
            var analysis = new HistogramAnalysis();
            Assert.True(analysis.Analyze(new double[] { 2, 1, 0, 3 }));

            Assert.True(analysis.Analyze(new[] { 1, 0, 0, 9 }));

            Assert.Equal(10, analysis.GetResult(StandardCalculations.NUMOFHITS));
            Assert.Equal(2, analysis.GetResult(StandardCalculations.NUMOFZEROS));
        }
    }
}

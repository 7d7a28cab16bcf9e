/*
 * Runs each analyzer the AnalyzerContainer's factory gives for an extension id on synthetic
 * captures, and checks its named results and curves against values worked out from the signal.
 * Most signals are 331-cycle sines over 8192 samples, built by the static Captures helpers, or
 * 10-bit ramps with a known number of hits per code. The accumulating and averaging analyzers are
 * fed one capture per ProcessMultiple call, and their RemainingAccumulatedCaptures is checked
 * between calls. Their iteration or capture counts are set on their settings object before the
 * first capture.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using Xunit;
using static DortaTor.Csa.Evaluation.Analyzers.Tests.Captures;

namespace DortaTor.Csa.Evaluation.Analyzers.Tests
{
    /// <summary>
    /// Each analyzer job, with the analyzer taken from the analyzer factory by its extension id, on signals made here.
    /// </summary>
    public class AnalyzerTests
    {
        private const int N = 8192;
        private const int Cycles = 331;
        /// <summary>
        /// 331 cycles in 8192 samples at a rate of 100e6: 100e6 / 8192 = 12207.03125 per bin, × 331
        /// ≈ 4040527.34. A whole number of cycles puts the fundamental on the centre of bin 331.
        /// </summary>
        private const double FundamentalHz = Cycles * 100e6 / N;

        private readonly AnalyzerContainer container = AnalyzerContainer.Create();

        [Fact]
        public void FftAnalyzerGivesTheFundamentalAndTheSnrOfANoisySine()
        {
            // 12-bit sine at 90 % of full scale in white noise of 1.3 LSB: SNR 10·log(A²/2 / (σ² + 1/12)).
            double amplitude = 0.9 * 2047, sigma = 1.3;
            // With A = 0.9 × 2047 = 1842.3: A² / 2 ≈ 1697035, and σ² + 1/12 ≈ 1.7733, so the
            // expected SNR is 10 · log10(956975) ≈ 59.8 dB.
            double expectedSnr = 10 * Math.Log10(amplitude * amplitude / 2 / (sigma * sigma + 1.0 / 12));
            var analyzer = container.Factory.GetAnalyzer("FFT");

            analyzer.ProcessData(Real(Sine(N, Cycles, amplitude, sigma), 12));

            Assert.IsType<CommonFFTAnalyzer>(analyzer);
            // With 0 decimal places, xUnit rounds both values to whole numbers before comparing
            // them.
            Assert.Equal(FundamentalHz, Result(analyzer, "Fund Frequency"), 0);
            Assert.Equal(2 * FundamentalHz, Result(analyzer, "Harm 2 Frequency"), 0);
            Assert.InRange(Result(analyzer, "SNR"), expectedSnr - 1.5, expectedSnr + 1.5);
            // 90 % of full scale is 20 · log10(0.9) ≈ -0.92, which lies inside this range.
            Assert.InRange(Result(analyzer, "Fund Power"), -1.5, -0.5);
        }

        [Fact]
        public void FftAnalyzerForgetsTheBandOfACaptureItRefused()
        {
            // A left band edge at half the spectrum with a right edge beyond it: refused, after the left edge was taken.
            var codes = Sine(N, Cycles, 0.9 * 2047);
            var info = new DataMetaInformation { SourcePath = "Board.Chip.Ch0", SourceId = 0, Resolution = 12, SampleCount = N, SpectrumLeftBoundFraction = 0.5, SpectrumRightBoundFraction = 1.5 };
            var analyzer = container.Factory.GetAnalyzer("FFT");
            // The right edge fraction of 1.5 lies beyond the spectrum, so the capture is refused
            // with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => analyzer.ProcessData(new SampleData(info, codes, Fs)));

            // A retained left edge at half the spectrum would leave out the fundamental at bin 331
            // of 4096. Finding it shows the default capture ran on the full band.
            analyzer.ProcessData(Real(codes, 12));

            Assert.Equal(FundamentalHz, Result(analyzer, "Fund Frequency"), 0);
        }

        [Fact]
        public void FftAnalyzerPlacesTheSpursOfADdcCaptureAroundTheNco()
        {
            // A complex tone after a DDC whose NCO was at 10 MHz: the ADC's DC lands at -NCO, and the harmonics of the
            // tone before the mix (f + NCO) land at k·(f + NCO) - NCO.
            const double nco = 10e6;
            var analyzer = container.Factory.GetAnalyzer("FFT");

            analyzer.ProcessData(Complex(Cycles, 0.9 * 2047, nco));

            Assert.Equal(FundamentalHz, Result(analyzer, "Fund Frequency"), 0);
            // The ADC's DC lands at -10e6.
            Assert.Equal(-nco, Result(analyzer, "DC Frequency"), 0);
            // 2 × (4040527.34 + 10e6) - 10e6 ≈ 18081054.69.
            Assert.Equal(2 * (FundamentalHz + nco) - nco, Result(analyzer, "Harm 2 Frequency"), 0);
            Assert.InRange(Result(analyzer, "SNR"), 70, 76);
        }

        [Fact]
        public void HistogramAnalyzerCountsTheHitsOfEachCode()
        {
            // A 10-bit ramp through every code, each code 8 times.
            var ramp = Enumerable.Range(0, N).Select(i => (double)(i / 8 - 512)).ToArray();
            var analyzer = container.Factory.GetAnalyzer("Histogram");

            analyzer.ProcessData(Real(ramp, 10));

            var hits = ((IHistogramAnalyzer)analyzer).GetAnalyzedData();
            Assert.Equal(1024, hits.Length);
            Assert.All(hits, h => Assert.Equal(8, h));
            // Every sample is a hit, so the count equals N. No code is empty, so "# of Zeros" is
            // 0.
            Assert.Equal(N, Result(analyzer, "# of Hits"));
            Assert.Equal(0, Result(analyzer, "# of Zeros"));
            Assert.Equal(-512, Result(analyzer, "Min"));
            Assert.Equal(511, Result(analyzer, "Max"));
        }

        [Fact]
        public void HistogramAnalyzerPlacesTheBinsOfScaledFloatingDataAtTheirValues()
        {
            // The same ramp as floating data shown at half a unit per code: the bins start at -256 and reach 0 at code 0.
            var values = Enumerable.Range(0, N).Select(i => (i / 8 - 512) * 0.5).ToArray();
            var info = new DataMetaInformation { SourcePath = "Board.Chip.Ch0", Resolution = 10, Format = Data.Enumerations.BinaryNumberFormat.FloatingPoint, DisplayScale = 0.5, SampleCount = N };
            var analyzer = (ISampleAnalyzer<IXyAnalysisData>)container.Factory.GetAnalyzer("Histogram");

            analyzer.ProcessData(new SampleData(info, values, Fs));

            var bins = analyzer.GetAnalyzedData().XData.ToArray();
            // Bin index is code + 512: bin 0 holds code -512 at -256, and bin 512 holds code 0 at
            // 0.
            Assert.Equal(new[] { -256.0, 0 }, new[] { bins[0], bins[512] });
        }

        [Fact]
        public void AccumulatingHistogramAnalyzerPoolsTheLastCaptures()
        {
            // NumberOfCaptures = 2 makes the analyzer pool two captures before its count is
            // complete.
            var analyzer = (IAccumulatingHistogramAnalyzer)container.Factory.GetAnalyzer("AccumulatingHistogram");
            ((AccumulatingHistogramSettings)analyzer.Settings).NumberOfCaptures = 2;

            // The two captures differ only in the last Sine argument. Both are counted in full.
            analyzer.ProcessMultiple(new[] { Real(Sine(N, Cycles, 400, 0.6, 1), 10) });
            Assert.Equal(1, analyzer.RemainingAccumulatedCaptures);
            analyzer.ProcessMultiple(new[] { Real(Sine(N, Cycles, 400, 0.6, 2), 10) });

            Assert.Equal(0, analyzer.RemainingAccumulatedCaptures);
            // Two pooled captures of N samples give 2 × 8192 = 16384 hits, and the histogram curve
            // sums to the same total.
            Assert.Equal(2 * N, Result(analyzer, "# of Hits"));
            Assert.Equal(2 * N, analyzer.GetMultiAnalyzedData().Single().YData.Sum());
        }

        [Fact]
        public void DnlAnalyzerFindsAMissingCode()
        {
            // A clean 10-bit sine over the full scale, then the same converter with code 100 missing (its hits go to code 101).
            var clean = Sine(N, Cycles, 511.5, offset: -0.5);
            var missing = clean.Select(c => c == 100 ? 101 : c).ToArray();
            var analyzer = container.Factory.GetAnalyzer("DNL");

            analyzer.ProcessData(Real(clean, 10));
            // The worst DNL of the clean converter, on either side, becomes the reference below.
            double cleanWorst = Math.Max(Math.Abs(Result(analyzer, "Minimum")), Result(analyzer, "Maximum"));
            analyzer.ProcessData(Real(missing, 10));

            Assert.InRange(cleanWorst, 0, 0.5);
            // Code 100 gets no hits, which gives a DNL of exactly -1.
            Assert.Equal(-1, Result(analyzer, "Minimum"), 6);
            // Code 101 collects the hits of both codes, about twice its share, so its DNL is near
            // +1.
            Assert.InRange(Result(analyzer, "Maximum"), 0.8, 1.2);
            var dnl = ((ILinearAnalysisAnalyzer)analyzer).GetAnalyzedData();
            Assert.Equal(1024, dnl.Length);
            // The DNL curve is indexed by code + 512, so the missing code 100 sits at 612.
            Assert.Equal(100 + 512, Array.IndexOf(dnl, dnl.Min()));
        }

        [Fact]
        public void InlAnalyzerOfAnIdealConverterStaysWithinHalfAnLsb()
        {
            var analyzer = container.Factory.GetAnalyzer("INL");

            analyzer.ProcessData(Real(Sine(N, Cycles, 511.5, offset: -0.5), 10));

            Assert.InRange(Result(analyzer, "Minimum"), -0.5, 0);
            Assert.InRange(Result(analyzer, "Maximum"), 0, 0.5);
        }

        [Fact]
        public void InlAveragingAnalyzerAveragesTheCurvesOfTheLastCaptures()
        {
            // Two noisy captures that differ only in the last Sine argument, processed first one
            // at a time by a plain INL analyzer.
            var captures = new[] { Real(Sine(N, Cycles, 500, 0.6, 1), 10), Real(Sine(N, Cycles, 500, 0.6, 2), 10) };
            var single = container.Factory.GetAnalyzer("INL");
            var curves = captures.Select(c =>
            {
                single.ProcessData(c);
                return ((ILinearAnalysisAnalyzer)single).GetAnalyzedData();
            }).ToList();
            // AveragingIterations = 2 has the averaging analyzer wait for two captures before it
            // averages.
            var analyzer = (ILinearAveragingAnalyzer)container.Factory.GetAnalyzer("INLAveraging");
            ((LinearAnalysisSettings)analyzer.Settings).AveragingIterations = 2;

            analyzer.ProcessMultiple(new[] { captures[0] });
            Assert.Equal(1, analyzer.RemainingAccumulatedCaptures);
            analyzer.ProcessMultiple(new[] { captures[1] });

            Assert.Equal(0, analyzer.RemainingAccumulatedCaptures);
            var averaged = ((IXyAnalysisData)analyzer.GetNextMultiAnalyzedData().Single()).YData.ToArray();
            // The average must equal the point-by-point mean of the two single-capture INL curves,
            // compared through the Close comparer.
            Assert.Equal(curves[0].Zip(curves[1], (a, b) => (a + b) / 2), averaged, new Close());
        }

        [Fact]
        public void InlAveragingAnalyzerCurveCarriesAnEmptyListOfNotes()
        {
            var analyzer = (ILinearAveragingAnalyzer)container.Factory.GetAnalyzer("INLAveraging");
            ((LinearAnalysisSettings)analyzer.Settings).AveragingIterations = 1;

            analyzer.ProcessMultiple(new[] { Real(Sine(N, Cycles, 500, 0.6, 1), 10) });

            // Notes must be an empty list, since Empty fails on null.
            Assert.Empty(((IXyAnalysisData)analyzer.GetNextMultiAnalyzedData().Single()).Notes);
        }

        [Fact]
        public void DnlAccumulatingAnalyzerSumsTheHistogramsOfTheCaptures()
        {
            // Two half-scale sines, one above and one below mid-scale: each alone misses half the codes, together none.
            var analyzer = (ILinearAccumulatingAnalyzer)container.Factory.GetAnalyzer("DNLAccumulating");
            ((LinearAnalysisSettings)analyzer.Settings).AveragingIterations = 2;

            // 250 ± 262 reaches the top of the scale and stops near -12, so the codes below it are
            // missed.
            analyzer.ProcessMultiple(new[] { Real(Sine(N, Cycles, 262, offset: 250), 10) });
            Assert.Equal(1, analyzer.RemainingAccumulatedCaptures);
            // -262 ± 262 covers the lower half up to 0. Together the two captures hit every code
            // from -512 to 511.
            analyzer.ProcessMultiple(new[] { Real(Sine(N, Cycles, 262, offset: -262), 10) });

            Assert.Equal(0, analyzer.RemainingAccumulatedCaptures);
            Assert.Equal(0, Result(analyzer, "MissedCodes"));
            // The accumulated DNL curve has one point per 10-bit code.
            Assert.Equal(1024, ((IXyAnalysisData)analyzer.GetMultiAnalyzedData().Single()).YData.Count());
        }

        [Fact]
        public void DnlAccumulatingAnalyzerStartsOverWhenItsIterationsChange()
        {
            // After a round over both halves of the scale, the upper half alone misses the codes below it.
            var analyzer = (ILinearAccumulatingAnalyzer)container.Factory.GetAnalyzer("DNLAccumulating");
            var settings = (LinearAnalysisSettings)analyzer.Settings;
            settings.AveragingIterations = 2;
            analyzer.ProcessMultiple(new[] { Real(Sine(N, Cycles, 262, offset: 250), 10) });
            analyzer.ProcessMultiple(new[] { Real(Sine(N, Cycles, 262, offset: -262), 10) });

            // Changing AveragingIterations drops the histogram pooled so far, so the next capture
            // starts a new round of one.
            settings.AveragingIterations = 1;
            analyzer.ProcessMultiple(new[] { Real(Sine(N, Cycles, 262, offset: 250), 10) });

            Assert.Equal(0, analyzer.RemainingAccumulatedCaptures);
            // The upper capture alone misses codes -512 to about -13, roughly 500 codes, which
            // lies inside 400 to 600.
            Assert.InRange(Result(analyzer, "MissedCodes"), 400, 600);
        }

        [Fact]
        public void WaveformAnalyzerGivesTheStatisticsOfTheSamples()
        {
            var analyzer = container.Factory.GetAnalyzer("Waveform");

            // 400 ± 400 about 100: Min 100 - 400 = -300 and Max 100 + 400 = 500.
            analyzer.ProcessData(Real(Sine(N, Cycles, 400, offset: 100), 10));

            Assert.Equal(-300, Result(analyzer, "Min"));
            Assert.Equal(500, Result(analyzer, "Max"));
            Assert.Equal(100, Result(analyzer, "Average"), 1);
            // RMS of an offset sine is √(offset² + A² / 2) = √(10000 + 80000) = 300.
            Assert.Equal(Math.Sqrt(100 * 100 + 400 * 400 / 2.0), Result(analyzer, "RMS"), 0);
            Assert.Equal(100, Result(analyzer, "Sample Frequency"));
            Assert.Equal(N, ((IWaveformAnalyzer)analyzer).GetAnalyzedData().SampleCount);
        }

        [Fact]
        public void FilterableWaveformAnalyzerAccumulatesTheCapturesOfASource()
        {
            var analyzer = new FilterableWaveformAnalyzer(container.Factory, new WaveformSettings());

            analyzer.ProcessMultiple(new[] { Real(Sine(N, Cycles, 400), 10) });
            analyzer.ProcessMultiple(new[] { Real(Sine(N, Cycles, 400), 10) });
            // Two calls for the same source add up to 2N samples, while GetNextMultiAnalyzedData
            // gives only the N samples of the latest call.
            Assert.Equal(2 * N, analyzer.GetMultiAnalyzedData().Single().Count);
            Assert.Equal(N, analyzer.GetNextMultiAnalyzedData().Single().Count);

            // Two captures of the source in one call are both added.
            analyzer.ProcessMultiple(new[] { Real(Sine(N, Cycles, 400), 10), Real(Sine(N, Cycles, 400), 10) });
            // Two captures in one call add 2N more: 2N + 2N = 4N.
            Assert.Equal(4 * N, analyzer.GetMultiAnalyzedData().Single().Count);
        }

        [Theory]
        [InlineData("Histogram")]
        [InlineData("INL")]
        public void CodeAnalyzersRefuseGrayCodedData(string extensionId)
        {
            // Gray-coded data is passed with the same 10-bit sine as elsewhere.
            var capture = Real(Sine(N, Cycles, 400), 10, Data.Enumerations.BinaryNumberFormat.GrayCode);

            // Both analyzers named in the theory must throw FormatException on Gray-coded data.
            Assert.Throws<FormatException>(() => container.Factory.GetAnalyzer(extensionId).ProcessData(capture));
        }
    }
}

/*
 * Exercises the numeric core: two expression evaluators with their variables, functions,
 * precedence and engineering prefixes, and exact rational arithmetic. It also covers unit and
 * prefix lookup, signal windows and histograms, byte parity and a segmented array. Each test
 * builds its own objects. The only shared piece is the Rms helper, the square root of the mean of
 * squares, used to check how windows are normalized.
 */
using System;
using System.Linq;
using DortaTor.Csa.Analysis;
using DortaTor.Csa.Analysis.Enumerations;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Numerics;
using Xunit;
using ShuntingYardEvaluator = DortaTor.Csa.Numerics.Evaluator.ExpressionEvaluator;

namespace DortaTor.Csa.Tests
{
    public sealed class NumericsTests
    {
        private static double Rms(double[] values) => Math.Sqrt(values.Sum(v => v * v) / values.Length);

        [Fact]
        public void AnalysisEvaluatorReducesVariablesMethodsAndOperators()
        {
            var evaluator = new Analysis.ExpressionEvaluator();
            evaluator.Variables.Add("gain", 2.5);
            evaluator.Methods.Add("max", new Func<double, double, double>(Math.Max));

            // max(1, 3) is 3 and (2.5 + 1.5) ^ 2 is 16, so the result 48 shows that ^ binds
            // tighter than *.
            Assert.Equal(48, evaluator.Evaluate("max(1, 3) * (gain + 1.5) ^ 2"), 9);
            // The result is -4 rather than 2, so subtraction groups left to right: (1 - 2) - 3.
            Assert.Equal(-4, evaluator.Evaluate("1 - 2 - 3"), 9);
            // An unknown variable raises the generic exception that carries
            // ExpressionExceptionArgs.
            Assert.Throws<Exception<ExpressionExceptionArgs>>(() => evaluator.Evaluate("gain * unknown"));
        }

        [Fact]
        public void AnalysisEvaluatorKeepsASignBeforeAProductOrPowerAsAnOperatorAndMatchesWholeVariableNames()
        {
            var evaluator = new Analysis.ExpressionEvaluator();
            evaluator.Variables.Add("x", 5);
            evaluator.Methods.Add("max", new Func<double, double, double>(Math.Max));

            Assert.Equal(14, evaluator.Evaluate("2+3*4"), 9);
            // 2 - 9 = -7: the minus is a binary operator applied after the power, not a sign on 3.
            Assert.Equal(-7, evaluator.Evaluate("2-3^2"), 9);
            // Only the whole name x is replaced, so the x inside max is left alone and the result
            // is max(5, 2) = 5.
            Assert.Equal(5, evaluator.Evaluate("max(x, 2)"), 9);
        }

        [Fact]
        public void ShuntingYardEvaluatorHandlesVariablesPrefixesAndPrecedence()
        {
            var evaluator = new ShuntingYardEvaluator().SetVariable("x", 1.5).SetVariable("y", "x * 2");

            // y is itself an expression over x, so it gives 1.5 * 2 = 3, and (1.5 + 3) * 2000 is
            // 9000.
            Assert.Equal(9000m, evaluator.Evaluate("(x + y) * 2k").Value);
            // -2 - 3 * 4 = -14: power comes before product and product before sum, and the leading
            // minus is a sign on 2.
            Assert.Equal(-14m, evaluator.Evaluate("-2 - 3 * 2 ^ 2").Value);
            // A trailing engineering prefix scales the whole result.
            Assert.Equal(0.003m, evaluator.Evaluate("1.5 + 1.5 m").Value);
            // 3m is 0.003, and times x = 1.5 that gives 0.0045.
            Assert.Equal(0.0045m, evaluator.Evaluate("3m * x").Value);
            // A prefixed number stays one term after a division.
            Assert.Equal(500000m, evaluator.Evaluate("1.5k/3m").Value);
            Assert.Equal(0.25m, evaluator.Evaluate("0.5 ^ 2").Value);

            // An unclosed parenthesis, two operators in a row and an unset variable all fail with
            // FormatException.
            Assert.Throws<FormatException>(() => evaluator.Evaluate("(1 + 2"));
            Assert.Throws<FormatException>(() => evaluator.Evaluate("2 * * 3"));
            Assert.Throws<FormatException>(() => evaluator.Evaluate("2 + z"));
        }

        [Fact]
        public void RationalNumbersUnitsAndPrefixes()
        {
            // 12.50 is kept in lowest terms as 25/2.
            var number = new RationalNumber(12.50m);
            Assert.Equal((25L, 2L), (number.Numerator, number.Denominator));
            // 1/4 + 1/6 = 3/12 + 2/12 = 5/12.
            var sum = new RationalNumber(1, 4).Add(new RationalNumber(1, 6));
            Assert.Equal((5L, 12L), (sum.Numerator, sum.Denominator));
            // The sign is kept: 1/6 - 1/4 = -1/12.
            Assert.Equal(-1m / 12m, new RationalNumber(1, 6).Subtract(new RationalNumber(1, 4)).Value);
            Assert.Throws<DivideByZeroException>(() => number.DivideBy(new RationalNumber(0m)));
            // A product too large for the long fields throws instead of wrapping around.
            Assert.Throws<OverflowException>(() => new RationalNumber(long.MaxValue, 3).MultiplyBy(new RationalNumber(5, 7)));
            Assert.False(RationalNumber.TryParse("abc", out _));

            // Abbreviations that differ only in case keep their own unit.
            Assert.True("b".TryGetUnits(out var bits));
            Assert.Equal(Units.Bits, bits);
            Assert.True("B".TryGetUnits(out var bytes));
            Assert.Equal(Units.Bytes, bytes);
            // Full names are accepted as well and map back to the abbreviation V.
            Assert.True("volts".TryGetUnits(out var volts));
            Assert.Equal("V", volts.Abbreviation());
            // An unknown name returns false and sets the output to Units.None.
            Assert.False("parsec".TryGetUnits(out var none));
            Assert.Equal(Units.None, none);

            // u is accepted for micro, with exponent -6.
            Assert.True(PrefixesInformation.TryFindMatchingEngineeringPrefix("u", out var micro));
            Assert.Equal((Prefixes.Micro, -6), (micro.Prefix, micro.Exponent));
            Assert.Equal("M", Prefixes.Mega.SiPrefix());
            // Deca has exponent 1, which is not a multiple of three, so only the general prefix
            // search finds it.
            Assert.False(PrefixesInformation.TryFindMatchingEngineeringPrefix("da", out _));
            Assert.True(PrefixesInformation.TryFindMatchingPrefix("da", out var deca));
            Assert.Equal(1, deca.Exponent);
        }

        [Fact]
        public void WindowsAreNormalizedAndAppliedToRealAndComplexData()
        {
            // BH7 is scaled to an RMS of 1. The CGScaled variant and BH4 with the flag set are
            // scaled to a mean of 1 instead.
            Assert.Equal(1, Rms(SignalProcessing.GetWindowArray(1024, SignalWindowingMode.BH7)), 9);
            Assert.Equal(1, SignalProcessing.GetWindowArray(1024, SignalWindowingMode.BH7CGScaled).Average(), 9);
            Assert.Equal(1, SignalProcessing.GetWindowArray(1024, SignalWindowingMode.BH4, true).Average(), 9);
            Assert.Equal(1, Rms(SignalProcessing.GetWindowArray(1024, SignalWindowingMode.Hann)), 5);
            // Hann has no variant for the flag and throws.
            Assert.Throws<NotImplementedException>(() => SignalProcessing.GetWindowArray(8, SignalWindowingMode.Hann, true));

            // Interleaved complex data: both parts of a sample take the same coefficient.
            var complex = Enumerable.Repeat(2.0, 16).ToArray();
            // 16 doubles are 8 complex samples, so the window has 8 points. Each point scales the
            // value at an even index and the one after it.
            SignalProcessing.ApplyWindow(complex, true, 16, SignalWindowingMode.Hann);
            var hann8 = SignalProcessing.GetWindowArray(8, SignalWindowingMode.Hann);
            Assert.Equal(hann8.Select(w => 2 * w), complex.Where((v, i) => i % 2 == 0));
            Assert.Equal(hann8.Select(w => 2 * w), complex.Where((v, i) => i % 2 == 1));

            // A window cached for another length is rebuilt.
            var real = Enumerable.Repeat(1.0, 16).ToArray();
            // The previous call left an 8-point Hann window behind, and this real call needs 16
            // points.
            SignalProcessing.ApplyWindow(real, false, 16, SignalWindowingMode.Hann);
            Assert.Equal(SignalProcessing.GetWindowArray(16, SignalWindowingMode.Hann), real);

            // 5 doubles cannot hold whole interleaved pairs, so the odd length is refused.
            Assert.Throws<ArgumentException>(() => SignalProcessing.ApplyWindow(new double[5], true, 5, SignalWindowingMode.Hann));
        }

        [Fact]
        public void HistogramCountsInRangeSamplesAndIsAnalyzed()
        {
            var samples = new[] { -1.0, 0, 0, 1, 3, 3, 3, 5 };

            var bins = SignalProcessing.Histogram(samples, 10, 0, 3, out var increment);

            // An integer range narrower than the bins gets one bin per code; out-of-range samples are left out.
            Assert.Equal(1, increment);
            // Codes 0, 1, 2 and 3 hold 2, 1, 0 and 3 samples; -1 and 5 fall outside the range.
            Assert.Equal(new double[] { 2, 1, 0, 3 }, bins);
            var analysis = new HistogramAnalysis();
            Assert.True(analysis.Analyze(bins));
            // The bins hold 6 hits, one empty bin (code 2), and 6 / 4 = 1.5 hits per bin.
            Assert.Equal(6, analysis.GetResult(StandardCalculations.NUMOFHITS));
            Assert.Equal(1, analysis.GetResult(StandardCalculations.NUMOFZEROS));
            Assert.Equal(1.5, analysis.GetResult(StandardCalculations.AVGHITSPERBIN));

            var fractional = new double[6];
            // With a width of 0.5, 0.4 falls in bin 0, 0.5 in bin 1, and 2.5, the upper limit
            // itself, in the last bin. The returned 6 equals 2.5 / 0.5 + 1.
            Assert.Equal(6, SignalProcessing.Histogram(new[] { 0.4, 0.5, 2.5 }, fractional, 0, 2.5, false, out increment));
            Assert.Equal(0.5, increment);
            Assert.Equal(new double[] { 1, 1, 0, 0, 0, 1 }, fractional);

            // A minimum above the maximum is refused.
            Assert.Throws<ArgumentException>(() => SignalProcessing.Histogram(samples, 10, 3, 0, out _));
        }

        [Fact]
        public void OddParityCountsTheSetBitsOfEveryByte()
        {
            // 0x05 has two set bits, giving 0. Adding 0x01 makes three, giving 1. 0x55 has four,
            // giving 0.
            Assert.Equal(0, new byte[] { 0x05 }.GetOddParity());
            Assert.Equal(1, new byte[] { 0x05, 0x01 }.GetOddParity());
            Assert.Equal(0, new byte[] { 0x55 }.GetOddParity());
        }

        [Fact]
        public void SegmentedArrayCopiesAcrossSegmentBoundaries()
        {
            // Each element is filled with its own index, so every copied value shows where it came
            // from.
            var array = new SegmentedArray<int>(300000);
            for (var i = 0; i < array.LongLength; i++)
            {
                array[i] = i;
            }

            Assert.Equal(Enumerable.Range(0, 300000), array);

            var linear = new int[3000];
            // Copies 3000 elements, starting at position 130000, to the start of an ordinary
            // array.
            array.CopyTo(130000L, linear, 0L, 3000L);
            Assert.Equal(Enumerable.Range(130000, 3000), linear);

            var other = new SegmentedArray<int>(300000);
            // Copies 140000 elements from position 1000 of one segmented array to position 130000
            // of another, so source and target start at different offsets.
            array.CopyTo(1000L, other, 130000L, 140000L);
            Assert.Equal(Enumerable.Range(1000, 140000), Enumerable.Range(130000, 140000).Select(i => other[i]));

            // The clone has its own storage, so writing to it leaves the source at 200000.
            var clone = (SegmentedArray<int>)array.Clone();
            clone[200000] = -1;
            Assert.Equal(200000, array[200000]);

            // 299000 + 2000 = 301000 runs past the 300000 elements, so the copy is refused.
            Assert.Throws<ArgumentException>(() => array.CopyTo(299000L, linear, 0L, 2000L));
        }
    }
}

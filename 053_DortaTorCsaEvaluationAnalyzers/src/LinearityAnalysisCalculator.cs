using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Analysis;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    /// <summary>
    /// Computes INL/DNL.
    /// </summary>
    public class LinearityAnalysisCalculator
    {
        private ILinearAnalysisSettings settings;

        private IEnumerable<int> histogramData;
        private double scale;

        /// <summary>
        /// Initializes a new <see cref="LinearityAnalysisCalculator"/>.
        /// </summary>
        /// <param name="settings">The analysis settings.</param>
        public LinearityAnalysisCalculator(ILinearAnalysisSettings settings)
        {
            settings.AssertNotNull(nameof(settings));
            this.settings = settings;
        }

        /// <summary>
        /// Initializes a new <see cref="LinearityAnalysisCalculator"/>.
        /// </summary>
        /// <param name="truncation">The <see cref="ILinearAnalysisSettings.Truncation"/>.</param>
        /// <param name="fullCodes">The <see cref="ILinearAnalysisSettings.FullCodes"/>.</param>
        public LinearityAnalysisCalculator(int truncation, bool fullCodes)
            : this(new LinearAnalysisSettings { Truncation = truncation, FullCodes = fullCodes })
        {
            truncation.AssertNotNull(nameof(truncation));
            fullCodes.AssertNotNull(nameof(fullCodes));
            // The scale defaults to 1, so results stay in LSB unless CalculateValues is given
            // another factor.
            scale = 1;
        }

        /// <summary>
        /// Initializes a new <see cref="LinearityAnalysisCalculator"/>.
        /// </summary>
        /// <param name="histogramData">The data to compute INL/DNL.</param>
        /// <param name="truncation">The <see cref="ILinearAnalysisSettings.Truncation"/>.</param>
        /// <param name="fullCodes">The <see cref="ILinearAnalysisSettings.FullCodes"/>.</param>
        public LinearityAnalysisCalculator(IEnumerable<int> histogramData, int truncation, bool fullCodes)
            : this(truncation, fullCodes)
        {
            histogramData.AssertNotNull(nameof(histogramData));
            this.histogramData = histogramData;
            DoCalculateValues();
        }

        /// <summary>
        /// <para>
        /// Gets the result of the integral non-linearity calculation, or <c>null</c>
        /// if the <see cref="CalculateValues(IEnumerable{int})"/> method has not been called or the input
        /// data <see cref="histogramData"/> is insufficient to compute DNL/INL.
        /// </para>
        /// </summary>
        /// <seealso cref="CalculateValues(IEnumerable{int})"/>
        /// <seealso cref="DNLResult"/>
        public IEnumerable<double> INLResult { get; private set; }

        /// <summary>
        /// <para>
        /// Gets the result of the differential non-linearity calculation, or <c>null</c>
        /// if the <see cref="CalculateValues(IEnumerable{int})"/> method has not been called or the input
        /// data <see cref="histogramData"/> is insufficient to compute DNL/INL.
        /// </para>
        /// </summary>
        /// <seealso cref="CalculateValues(IEnumerable{int})"/>
        /// <seealso cref="INLResult"/>
        public IEnumerable<double> DNLResult { get; private set; }

        /// <summary>
        /// Calculates DNL/INL.
        /// </summary>
        /// <param name="histogramData">The histogram data.</param>
        public void CalculateValues(IEnumerable<int> histogramData)
        {
            CalculateValues(histogramData, 1d);
        }

        /// <summary>
        /// Calculates DNL/INL with a scale factor.
        /// </summary>
        /// <param name="histogramData">The data to compute INL/DNL.</param>
        /// <param name="scale">Scale factor applied to the data.</param>
        public void CalculateValues(IEnumerable<int> histogramData, double scale)
        {
            this.histogramData = histogramData;
            this.scale = scale;

            DoCalculateValues();
        }

        private void DoCalculateValues()
        {
            INLResult = null;
            DNLResult = null;

            var codeCount = histogramData.Count();
            // Each end gives up Truncation codes, so at least 2*Truncation+1 codes are required.
            if ((codeCount - 1) < settings.Truncation * 2)
            {
                throw new ArgumentOutOfRangeException($"Truncation value: {settings.Truncation} must be less then half the size of the number of codes {codeCount}");
            }

            double sum = 0;
            // The histogram becomes running totals. ToArray forces evaluation here, so sum holds
            // the total before trimming. For example, {0,2,3,0,5} becomes {0,2,5,5,10} with sum
            // 10.
            var normalizedHist = histogramData.Select(v => sum += v).ToArray(codeCount);

            // Trim out all the zeros and the full scale at the end.
            normalizedHist = normalizedHist
                .SkipWhile(v => v == 0)           // trim off the initial zeros
                .TakeWhile(v => v != sum)         // up until we hit the full scale
                .Append(sum)                      // add back in the full scale
                .ToArray();

            if ((normalizedHist.Length - 1) < settings.Truncation * 2)
            {
                throw new ArgumentOutOfRangeException($"Truncation value: {settings.Truncation} must be less then half the size of the number of codes {normalizedHist.Length}");
            }

            // There is one transition per adjacent pair, less Truncation at each end. With 4
            // trimmed entries and Truncation 0, this gives 3.
            double[] transitions = new double[normalizedHist.Length - 1 - settings.Truncation * 2];
            // The cumulative fraction is mapped through -cos(pi*x), so transitions are measured on
            // the cosine scale rather than by raw counts.
            double priorValue = -Math.Cos(Constants.PI * normalizedHist[settings.Truncation] / sum);

            // computes transition codes for each code in the histogram
            // as in IEEE Std 1241-2010 
            double leastSignificantBit = 0;
            for (int i = 0; i < transitions.Length; i++)
            {
                double transition = -Math.Cos(Constants.PI * normalizedHist[i + 1 + settings.Truncation] / sum);
                transitions[i] = transition - priorValue;
                priorValue = transition;
                leastSignificantBit += transitions[i];
            }

            // This is the mean transition width, used as the ideal code width. If no transitions
            // remain, it is NaN.
            var avgCodeLength = leastSignificantBit / transitions.Length;

            // DNL is computed as the value of each bin/code minus ideal bin/code
            // DNL = (transitions / average code width) - 1
            // The scale is used to convert from LSB to V or uV.
            DNLResult = transitions.Select(item => (item / avgCodeLength - 1) * scale).Prepend(0);

            // INL is the cumulative sum of the DNLs
            INLResult = CumulativeSum(DNLResult);

            // Assign to codes in analysis
            // What the INL is in approx real-world units (uV) at a given code
            if (settings.FullCodes)
            {
                double[] values = new double[codeCount];
                double[] values2 = new double[codeCount];

                // Codes before the first non-zero count are all zero, so IndexOf of its value
                // returns its position.
                var nonZeroValue = histogramData.FirstOrDefault(i => i != 0);
                var start = histogramData.ToList().IndexOf(nonZeroValue);

                // Results are placed at the first non-empty code plus Truncation. Codes outside
                // that range stay 0, and the full result has codeCount entries.
                Array.Copy(INLResult.ToArray(codeCount), 0, values, start + settings.Truncation, INLResult.Count());
                Array.Copy(DNLResult.ToArray(codeCount), 0, values2, start + settings.Truncation, DNLResult.Count());

                INLResult = values;
                DNLResult = values2;
            }
        }

        /// <summary>
        /// Computes the running sum of the input values.
        /// </summary>
        /// <param name="input">The values to sum.</param>
        /// <returns>The cumulative sums.</returns>
        private IEnumerable<double> CumulativeSum(IEnumerable<double> input)
        {
            double sum = 0;
            foreach (var w in input)
            {
                sum += w;
                yield return sum;
            }
        }
    }
}

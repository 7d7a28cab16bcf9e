/*
 * Lists the harmonic and intermodulation products of the analysis's fundamental tones as
 * amplitudeless spurs. Each fundamental gets integer coefficients from -(h-1) to h-1. An odometer
 * over all fundamentals visits every combination of them, summing coefficient times frequency and
 * building a label such as "2F1 - F2". For half spectra that are not complex-to-real, combinations
 * whose frequency has the opposite sign to the first fundamental are dropped.
 */
using System.Collections.Generic;

namespace FFTAnalysis
{
    public class HarmonicBandProvider<T> : ISpurProvider<T> where T : IHasSpurs
    {
        private int maxSpurOrder { get; set; }

        public HarmonicBandProvider(int maxSpurOrder)
        {
            this.maxSpurOrder = maxSpurOrder;
        }

        public virtual ISpur[] GetBands(T fftAnalysis)
        {
            double[] fundamental = fftAnalysis.UntransformedFundamentalTones;

            if (null == fundamental || 0 == fundamental.Length)
                return new ISpur[0];

            int fundamentalsCount = fundamental.Length;

            // makes no sense to calculate any more than this
            int harmonicCount = 1 + maxSpurOrder / fundamental.Length;
            
            // store the sign of the first fundamental
            int firstFundamentalSign = fundamental[0] < 0.0 ? -1 : 1;

            int[][] quotients = new int[fundamental.Length][];
            // With harmonicCount 3 each row has 5 slots, filled as [0, 1, 2, -2, -1].
            int loopsPerFundamental = 2 * harmonicCount - 1;
            for (int i = 0; i < fundamentalsCount; ++i)
            {
                quotients[i] = new int[loopsPerFundamental];
                for (int j = 0; j < harmonicCount; ++j)
                    quotients[i][j] = j;
                for (int j = -1; j > -harmonicCount; --j)
                    quotients[i][loopsPerFundamental + j] = j;
            }

            List<ISpur> result = new List<ISpur>();
            int[] indices = new int[fundamentalsCount];
            // The loop ends when the last index runs past its row, after loopsPerFundamental ^
            // fundamentalsCount combinations: 5² = 25 for the example above.
            while (indices[fundamentalsCount - 1] < loopsPerFundamental)
            {
                double spurFrequency = 0.0;
                string label = "";
                int squareSum = 0;
                int sum = 0;
                for (int i = 0; i < fundamentalsCount; ++i)
                {
                    int constant = quotients[i][indices[i]];
                    squareSum += constant * constant;
                    sum += constant;
                    spurFrequency += constant * fundamental[i];
                    string fundamentalName = "F" + (1 + i);
                    // A coefficient of ±1 is written as a bare sign, and only later terms get " +
                    // " or " - ": coefficients (2, -1) give "2F1 - F2", and (-1, 1) give "-F1 +
                    // F2". A coefficient of zero adds nothing.
                    if ("" == label)
                    {
                        if (0 < constant)
                            label += (1 == constant ? "" : constant.ToString())
                                + fundamentalName;
                        if (0 > constant)
                            label += (-1 == constant ? "-" : constant.ToString())
                                + fundamentalName;
                    }
                    else
                    {
                        if (0 < constant)
                            label += " + " + (1 == constant ? "" : constant.ToString())
                                + fundamentalName;
                        if (0 > constant)
                            label += " - " + (-1 == constant ? "" : ((-1 * constant).ToString()))
                                + fundamentalName;
                    }
                }
                if ("" == label)
                    label = "DC";

                // The spur is BasicFundamental only when exactly one coefficient is 1 and all
                // others are 0, since any other mix changes the square sum or the sum.
                var type = 1 == squareSum && 1 == sum ? SpurTypes.BasicFundamental : SpurTypes.None;
                // A frequency of zero always passes the sign test.
                if(!fftAnalysis.IsHalfSpectrum 
                    || fftAnalysis.IsComplexToReal
                    || 0.0 <= spurFrequency * firstFundamentalSign)
                    result.Add(new AmplitudelessSpur(
                        fftAnalysis,
                        fftAnalysis.TransformFrequency(spurFrequency),
                        label,
                        type));

                // Odometer step: with 5 slots per row, the indices (4, 0) become (5, 0), which
                // carries over to (0, 1); the last index is never reset, which is what ends the
                // loop.
                indices[0]++;
                for (int i = 0; i < fundamentalsCount; ++i)
                {
                    if (indices[i] == loopsPerFundamental 
                        && i < fundamentalsCount - 1)
                    {
                        indices[i] = 0;
                        indices[i + 1]++;
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Returns "DC" for a null or empty label and strips one leading '+'.
        /// </summary>
        public static string Humanize(string label)
        {
            if (string.IsNullOrEmpty(label))
                return "DC";
            else if ('+' == label[0])
                label = label.Substring(1);
            return label; 
        }
    }
}

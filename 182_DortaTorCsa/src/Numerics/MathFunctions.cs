using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Numerics
{
    /// <summary>
    /// Basic math on sample data shared by the analyses.
    /// </summary>
    public static class MathFunctions
    {
        public static double Avg(IEnumerable<double> data)
        {
            return data.Average();
        }

        /// <summary>
        /// Gets the root mean square of the data.
        /// </summary>
        public static double CalculateRMS(IEnumerable<double> data)
        {
            return Math.Sqrt(data.Select(d => d * d).Average());
        }

        /// <summary>
        /// Subtracts a constant from each value.
        /// </summary>
        public static IEnumerable<double> DiffConst(IEnumerable<double> data, double constant)
        {
            return data.Select(d => d - constant);
        }

        /// <summary>
        /// Converts a squared magnitude to decibels.
        /// </summary>
        public static double DBSq(this double magnitudeSquared)
        {
            return 10 * Math.Log10(magnitudeSquared);
        }

        public static void MinMaxAvg(IEnumerable<double> data, out double min, out double max, out double avg)
        {
            min = double.MaxValue;
            max = double.MinValue;
            double sum = 0;
            long count = 0;
            foreach (var d in data)
            {
                min = Math.Min(min, d);
                max = Math.Max(max, d);
                sum += d;
                count++;
            }

            avg = sum / count;
        }

        /// <summary>
        /// Gets the squared magnitudes of the first <paramref name="count"/> complex values of interleaved (re, im) data.
        /// </summary>
        public static double[] MagSqInterleaved(double[] interleaved, int count)
        {
            var result = new double[count];
            for (int i = 0; i < count; i++)
            {
                var re = interleaved[2 * i];
                var im = interleaved[(2 * i) + 1];
                result[i] = (re * re) + (im * im);
            }

            return result;
        }

        /// <summary>
        /// Rotates the array in place so the element at <paramref name="offset"/> comes first.
        /// </summary>
        public static void Advance<T>(T[] data, int offset)
        {
            var rotated = data.Skip(offset).Concat(data.Take(offset)).ToArray();
            Array.Copy(rotated, data, data.Length);
        }

        public static void Swap<T>(ref T first, ref T second)
        {
            var temp = first;
            first = second;
            second = temp;
        }
    }
}

/*
 * Computes three statistics for a histogram of double or int bin counts: the total number of hits,
 * the number of empty bins, and the mean hits per bin. Empty bins and the mean are taken only over
 * the span from the first to the last nonzero bin. Results are stored per instance, keyed by
 * StandardCalculations, and each Analyze call overwrites all three. GetResult reads them back and
 * throws if Analyze never stored them.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Analysis.Enumerations;

namespace DortaTor.Csa.Analysis
{
    /// <summary>
    ///  Class that implementes histogram analysis.
    /// </summary>
    internal class HistogramAnalysis
    {
        /// <summary>
        /// Holds the results of the most recent Analyze call that got past the null/empty check.
        /// </summary>
        private Dictionary<StandardCalculations, double> resultLookup = new Dictionary<StandardCalculations, double>();

        /// <summary>
        ///  Initializes a new instance of the <see cref="HistogramAnalysis"/> class.
        /// </summary>
        public HistogramAnalysis()
        {
        }

        /// <summary>
        ///  Analyzes the histogram data.
        /// </summary>
        /// <param name="histData">Data to analyze</param>
        /// <returns>true for successful analysis.</returns>
        public bool Analyze(double[] histData)
        {
            bool successful = false;
            // Returns before storing anything, so results from an earlier call remain.
            if (null == histData || histData.Length == 0)
            {
                return false;
            }

            double numOfHits = histData.Sum();
            double numOfZeros = 0;
            double avgHitsPerBin = 0.0;

            // With a sum of zero or less, all three results are still stored (zeros 0, average 0),
            // but the method returns false.
            if (numOfHits > 0.0)
            {
                int start;
                // Finds the first nonzero bin; the Length - 1 bound keeps start within the array.
                for (start = 0; start < histData.Length - 1 && 0 == histData[start]; start++)
                {
                }

                int end;
                // Finds the last nonzero bin, never going below start.
                for (end = histData.Length - 1; end > start && 0 == histData[end]; end--)
                {
                }

                // For [0,2,0,4,0]: start is 1 and end is 3, so the average is 6/3 = 2 and the zero
                // count is 1 (bin 2).
                avgHitsPerBin = numOfHits / (end - start + 1);
                for (int bin = start; bin <= end; bin++)
                {
                    if (0 == histData[bin])
                    {
                        numOfZeros++;
                    }
                }

                successful = true;
            }

            resultLookup[StandardCalculations.NUMOFHITS] = numOfHits;
            resultLookup[StandardCalculations.NUMOFZEROS] = numOfZeros;
            resultLookup[StandardCalculations.AVGHITSPERBIN] = avgHitsPerBin;
            return successful;
        }

        /// <summary>
        /// Analyzes the histogram data.
        /// </summary>
        /// <param name="histData">Data to analyze</param>
        /// <returns>true for successful analysis.</returns> 
        public bool Analyze(int[] histData)
        {
            bool successful = false;
            if (null == histData || histData.Length == 0)
            {
                return false;
            }

            // Each int is summed as a double, so a large total cannot overflow int.
            double numOfHits = histData.Sum(i => (double)i);
            double numOfZeros = 0;
            double avgHitsPerBin = 0.0;

            if (numOfHits > 0.0)
            {
                int start;
                for (start = 0; start < histData.Length - 1 && 0 == histData[start]; start++)
                {
                }

                int end;
                for (end = histData.Length - 1; end > start && 0 == histData[end]; end--)
                {
                }

                // Same span rule as the double overload: leading and trailing zero bins are left
                // out of the average.
                avgHitsPerBin = numOfHits / (end - start + 1);
                for (int bin = start; bin <= end; bin++)
                {
                    if (0 == histData[bin])
                    {
                        numOfZeros++;
                    }
                }

                successful = true;
            }

            resultLookup[StandardCalculations.NUMOFHITS] = numOfHits;
            resultLookup[StandardCalculations.NUMOFZEROS] = numOfZeros;
            resultLookup[StandardCalculations.AVGHITSPERBIN] = avgHitsPerBin;
            return successful;
        }

        /// <summary>
        /// Gets the result from the Analyze function.
        /// </summary>
        /// <param name="resultName">Result name.</param>
        /// <returns>The value of the result. If not found a <see cref="KeyNotFoundException"/> is thrown.</returns>
        public double GetResult(StandardCalculations resultName)
        {
            // Only the three keys written by Analyze can be present.
            if (resultLookup.ContainsKey(resultName))
            {
                return resultLookup[resultName];
            }

            throw new KeyNotFoundException(resultName.ToString() + " not found in the results collection.");
        }
    }
}

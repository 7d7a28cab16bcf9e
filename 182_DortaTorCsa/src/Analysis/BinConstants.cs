/*
 * Maps a signal windowing mode and a spur type to a default leakage bin count, via an extension
 * method on SignalWindowingMode; any combination not listed gives 0.
 */
using DortaTor.Csa.Analysis.Enumerations;

namespace DortaTor.Csa.Analysis
{
    /// <summary>
    ///  Bin definition constants.
    /// </summary>
    internal static class BinConstants
    {
        // Definitions of bin numbers
        private const int Bh7FundBins = 15;
        private const int Bh7HarmonicBins = 15;
        private const int Bh7DcBins = 10;
        private const int Bh7WorstOtherBins = 15;
        private const int Bh4FundBins = 10;
        private const int Bh4HarmonicBins = 3;
        private const int Bh4DcBins = 6;
        private const int Bh4WorstOtherBins = 3;

        /// <summary>
        /// Returns the default leakage value.
        /// </summary>
        /// <param name="windowMode">The window mode.</param>
        /// <param name="spurType">The type of spur.</param>
        /// <returns>The default leakage.</returns>
        public static int GetDefaultLeakage(this SignalWindowingMode windowMode, SpurType spurType)
        {
            // BH7 and BH7CGScaled share one table and BH4 and Hann share another; any other mode
            // skips both and reaches the final return of 0.
            switch (windowMode)
            {
                case SignalWindowingMode.BH7:
                case SignalWindowingMode.BH7CGScaled:
                    switch (spurType)
                    {
                        case SpurType.Fundamental:
                        case SpurType.Harmonic:
                            // Under the BH7 windows, Fundamental and Harmonic both return
                            // Bh7FundBins, so each gives 15.
                            return Bh7FundBins;
                        case SpurType.DC:
                            return Bh7DcBins;
                        case SpurType.WorstOther:
                            return Bh7WorstOtherBins;
                    }

                    // Reached only when spurType matches none of the cases above, and the method
                    // then returns 0.
                    break;

                case SignalWindowingMode.BH4:
                case SignalWindowingMode.Hann:
                    switch (spurType)
                    {
                        case SpurType.Fundamental:
                            return Bh4FundBins;
                        case SpurType.Harmonic:
                            // Under BH4 and Hann, harmonics get fewer bins than the fundamental:
                            // GetDefaultLeakage(Hann, Harmonic) gives 3, while Fundamental gives
                            // 10.
                            return Bh4HarmonicBins;
                        case SpurType.DC:
                            return Bh4DcBins;
                        case SpurType.WorstOther:
                            return Bh4WorstOtherBins;
                    }

                    break;
            }

            // 0 is the result for any window mode or spur type not handled by the switches.
            return 0;
        }
    }
}

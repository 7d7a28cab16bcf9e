/*
 * Maps a windowing mode and a spur type to a default leakage width in bins, as an extension method
 * on SignalWindowingMode. BH4 and Hann share one set of widths, BH7 uses wider ones, and any
 * pairing that is not matched yields zero.
 */
using System;
using DortaTor.Csa.Analysis.Enumerations;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    public static class BinConstants
    {
        /// <summary>
        /// BH7 widths are wider than the BH4 widths for every spur type.
        /// </summary>
        const Int32 Bh7FundBins = 15;
        const Int32 Bh7HarmonicBins = 15;
        const Int32 Bh7DcBins = 10;
        const Int32 Bh7WorstOtherBins = 15;

        const Int32 Bh4FundBins = 10;
        const Int32 Bh4HarmonicBins = 3;
        const Int32 Bh4DcBins = 6;
        const Int32 Bh4WorstOtherBins = 3;

        /// <summary>
        /// Example: BH4 with Harmonic returns 3, while BH7 with Harmonic returns 15.
        /// </summary>
        public static Int32 GetDefaultLeakage(this SignalWindowingMode windowMode, SpurType spurType)
        {
            switch (windowMode)
            {
                case SignalWindowingMode.BH7:
                    switch (spurType)
                    {
                        case SpurType.Fundamental:
                            return Bh7FundBins;                        
                        case SpurType.Harmonic:
                            return Bh7HarmonicBins;   
                        case SpurType.DC:
                            return Bh7DcBins;   
                        case SpurType.WorstOther:
                            return Bh7WorstOtherBins;   
                        default:
                            break;
                    }
                    break;

                case SignalWindowingMode.BH4:
                // Hann falls through to the BH4 case, so it reuses the BH4 widths.
                case SignalWindowingMode.Hann:
                    switch (spurType)
                    {
                        case SpurType.Fundamental:
                            return Bh4FundBins;                        
                        case SpurType.Harmonic:
                            return Bh4HarmonicBins;   
                        case SpurType.DC:
                            return Bh4DcBins;   
                        case SpurType.WorstOther:
                            return Bh4WorstOtherBins;   
                        default:
                            break;
                    }
                    break;
                
                default:
                    break;
            }

            // Reached for any other windowing mode or for SpurType.Unknown, so callers get zero
            // leakage bins instead of an exception.
            return 0;
        }

    }
}

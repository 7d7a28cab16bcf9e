/*
 * Converts a FundamentalProvider setting into the FundamentalToneProvidersEnum value that the FFT
 * library uses, through one fixed lookup table. The conversion is an extension method, so callers
 * write provider.Convert().
 */
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Analyzers.CommonFFT.Helpers
{
    using DortaTor.Csa.Analysis.Enumerations;
    using DortaTor.Analysis.Fft;

    internal static class FundamentalProviderMap
    {
        /// <summary>
        /// Each FundamentalProvider value maps to the tone provider of the same name. Any other
        /// value is rejected by Convert.
        /// </summary>
        private static readonly Dictionary<FundamentalProvider, FundamentalToneProvidersEnum> EnumMap = new Dictionary<FundamentalProvider, FundamentalToneProvidersEnum>
                                                                                                 {
                                                                                                     { FundamentalProvider.FixedFundamentalTones, FundamentalToneProvidersEnum.FixedFundamentalTones },
                                                                                                     { FundamentalProvider.MirrorImageFundamentalTones, FundamentalToneProvidersEnum.MirrorImageFundamentalTones },
                                                                                                     { FundamentalProvider.HighestBinFundamentalTones, FundamentalToneProvidersEnum.HighestBinFundamentalTones },
                                                                                                 };
        
        /// <summary>
        /// The result comes from the table alone, so supporting another provider means adding an
        /// EnumMap entry.
        /// </summary>
        internal static FundamentalToneProvidersEnum Convert(this FundamentalProvider providerEnum)
        {
            // TryGetValue finds the mapped value in one lookup and does not throw on a missing
            // key.
            if (EnumMap.TryGetValue(providerEnum, out FundamentalToneProvidersEnum toneEnum))
            {
                return toneEnum;
            }

            // A value with no table entry, such as one cast from an out-of-range integer, gets an
            // ArgumentException that names the value.
            throw new ArgumentException($"{providerEnum} does not have a valid mapping to {nameof(FundamentalToneProvidersEnum)}");
        }
    }
}

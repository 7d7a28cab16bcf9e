/*
 * Ways to pick fundamental tones; Unspecified is first, so it is the default value.
 */
namespace Raldaren.FftAnalysis
{
    public enum FundamentalToneProvidersEnum
    {
        Unspecified,
        FixedFundamentalTones,
        MirrorImageFundamentalTones,
        HighestBinFundamentalTones,
    }
}

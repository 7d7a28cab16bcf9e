namespace DortaTor.Csa.Analysis.Enumerations
{
    /// <summary>
    /// Specifies which fundamental tone detection provider to use.
    /// </summary>
    public enum FundamentalProvider
    {
        /// <summary>
        /// Fixed fundamental tones
        /// </summary>
        FixedFundamentalTones = 1,

        /// <summary>
        /// Mirror image fundamental tones
        /// </summary>
        MirrorImageFundamentalTones = 2,

        /// <summary>
        /// Highest bin fundamental tones
        /// </summary>
        HighestBinFundamentalTones = 3
    }
}

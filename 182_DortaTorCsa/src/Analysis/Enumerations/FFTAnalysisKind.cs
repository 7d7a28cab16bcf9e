namespace DortaTor.Csa.Analysis.Enumerations
{
    /// <summary>
    /// Specifies the kind of FFT analysis.
    /// </summary>
    public enum FFTAnalysisKind
    {
        /// <summary>
        /// Single tone analysis.
        /// </summary>
        SingleTone,

        /// <summary>
        /// Analysis with the default fundamental frequency provider and settings.
        /// </summary>
        TwoTone,

        /// <summary>
        /// Analysis with the BoundedFundamental frequency provider.
        /// </summary>
        BoundedTwoTone,

        /// <summary>
        /// Analysis with custom fundamental tone provider and settings.
        /// </summary>
        Custom,

        /// <summary>
        /// No analysis.
        /// </summary>
        None
    }
}

namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// How to calculate composite amplitude from multiple sets of spurs.
    /// </summary>
    public enum CarrierWaveAmplitudeCalculators
    {
        /// <summary>
        /// Use the component amplitude sums.
        /// </summary>
        SumOfComponentAmplitudes = 0,
        /// <summary>
        /// Use the greatest component amplitude.
        /// </summary>
        GreatestComponentAmplitude = 1,
        /// <summary>
        /// Use the least component amplitude.
        /// </summary>
        LeastComponentAmplitude = 2
    }
    /// <summary>
    /// Fundamental tone types.
    /// </summary>
    public enum FundamentalToneProvidersEnum
    {
        /// <summary>
        /// FundamentalTone provider not specified yet.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// Fundamental tones should be specified in the constructor.
        /// </summary>
        FixedFundamentalTones = 1,
        /// <summary>
        /// Fundamental tones should be symmetric about nyquist.
        /// </summary>
        MirrorImageFundamentalTones = 2,
        /// <summary>
        /// Fundamental tones should revolve around the highest bin.
        /// </summary>
        HighestBinFundamentalTones = 3
    }
    /// <summary>
    /// Spur types.
    /// </summary>
    public enum SpurTypes
    {
        /// <summary>
        /// Not specified.
        /// </summary>
        None,
        /// <summary>
        /// Carrier wave piece.
        /// </summary>
        Fundamental,
        /// <summary>
        /// Distortion of a fundamental or harmonic.
        /// </summary>
        Image,
        /// <summary>
        /// Distortion of the fundamental.
        /// </summary>
        Harmonic,
        /// <summary>
        /// Zero center energy.
        /// </summary>
        DC
    }
    /// <summary>
    /// Symmetry types.
    /// </summary>
    public enum Symmetries
    {
        /// <summary>
        /// The spectrum mirrors about bin 0; with real-only data the wrapper documents that only
        /// the first half is used.
        /// </summary>
        SymmetricAboutDC,
        /// <summary>
        /// The spectrum mirrors about the Nyquist frequency, so the whole stored length is used.
        /// </summary>
        SymmetricAboutNyquist
    }
}

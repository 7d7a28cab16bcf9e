namespace Raldaren.FftAnalysis
{
    #region FundamentalTonesProvider

    /// <summary>
    /// FundamentalTonesProviders which should be passed to the DynamicSpecsFFTAnalysis constructor
    /// </summary>
    public class FundamentalToneProviders
    {
        #region Fixed Fundamental Tones

        /// <summary>
        /// Provides the explicitly supplied fundamental tones as the fundamentals of the Analysis
        /// </summary>
        /// <param name="fundamentalTones">The fundamental tones that should be considered the "fundamentals" as input to the FFT. Must be non-null.</param>
        public static IFundamentalTonesProvider FixedFundamentalTonesProvider(double[] fundamentalTones)
        {
            // The array is kept by reference. Later edits to it by the caller show up in what the
            // provider returns.
            return new FixedFundamentalTonesProvider(fundamentalTones);
        }

        #endregion

        #region Mirror Image Fundamental Tones

        /// <summary>
        /// Takes each fundamentalTone supplied and figures out if the dBc of the bin at the fundamentalTone 
        /// supplied is bigger than the dBc of the bin at the negative of that tone supplied. If the dBc of the
        /// positive one is bigger, the positive tone is taken as a fundamental; if the negative one is bigger,
        /// then the negative tone is taken as a fundamental.
        /// </summary>
        /// <param name="fundamentalTones">An array of input tones</param>
        /// <returns>An array of tones good for showing the Mirror Image Attenuation Effect</returns>
        public static IFundamentalTonesProvider MirrorImageFundamentalTonesProvider(double[] fundamentalTones)
        {
            // The sign of each tone is chosen when tones are requested, from the spectrum being
            // analysed at that time.
            return new MirrorImageFundamentalTonesProvider(fundamentalTones);
        }

        #endregion

        #region Detection from Spectrum

        /// <summary>
        /// Takes the provided number of tones which have the highest amplitude.
        /// </summary>
        /// <param name="numberOfTones">The number of tones to return that have the highest amplitude.</param>
        public static IFundamentalTonesProvider DetectionFundamentalTonesProvider(int numberOfTones)
        {
            // Picks the numberOfTones tallest bins, with the DC band excluded first.
            return new HighestBinFundamentalTonesProvider(numberOfTones);
        }
        #endregion
    }

    #endregion

    #region SpurProviders

    /// <summary>
    /// SpurProviders which should be passed to the DynamicSpecsFFTAnalysis constructor
    /// </summary>
    public class SpurProviders
    {
        #region Harmonics Spur Provider

        /// <summary>
        /// Returns the HarmonicsBands provider constrained so that it works on the DynamicSpecsFFTAnalysis.
        /// </summary>
        public static ISpurProvider<T> HarmonicBands<T>() where T : IHasSpurs
        {
            // 6 is passed straight to HarmonicSpurProvider; its meaning is defined there.
            return new HarmonicSpurProvider<T>(6);
        }

        #endregion
    }
    #endregion

    #region Windows

    /// <summary>
    /// FourierWindows which should be applied to the FourierAnalysisBuilder class before resulting analysis fields are generated.
    /// </summary>
    public class Windows
    {
        /// <summary>
        /// The Blackman-Harris 4-tap FFT. Uses Spectral Spreading (global leakage) with a 4-bin radius.
        /// </summary>
        public static IWindowingRoutine BlackmanHarrisFourTap(FourierAnalysisBuilder builder)
        {
            // Constructing the window also sets the builder's spectral spreading radius to 4. It
            // must therefore be created from the builder it is meant to configure.
            return new BlackmanHarrisFourTap(builder);
        }
    }

    #endregion
}

/*
 * Static factories that build each fundamental tone provider; DetectionFundamentalTonesProvider
 * returns the variant that finds the strongest bins instead of using given tones.
 */
namespace DortaTor.Analysis.Fft
{
    public class FundamentalToneProviders
    {
        public static IFundamentalTonesProvider FixedFundamentalTonesProvider(double[] fundamentalTones)
        {
            return new FixedFundamentalTonesProvider(fundamentalTones);
        }

        public static IFundamentalTonesProvider MirrorImageFundamentalTonesProvider(double[] fundamentalTones)
        {
            return new MirrorImageFundamentalTonesProvider(fundamentalTones);
        }

        public static IFundamentalTonesProvider DetectionFundamentalTonesProvider(int numberOfTones)
        {
            return new HighestBinFundamentalTonesProvider(numberOfTones);
        }
    }
}

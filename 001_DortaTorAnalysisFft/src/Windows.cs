/*
 * Static factories that turn a builder into each windowing routine by calling that window's
 * builder-taking constructor. Where those constructors are shown, for Blackman and BlackmanHarris,
 * they also set the builder's spectral spreading radius to 2, so calling a factory changes the
 * builder as well as returning a window.
 */
namespace DortaTor.Analysis.Fft
{
    public class Windows
    {
        public static IWindowingRoutine BlackmanHarrisFourTap(FourierAnalysisBuilder builder)
        {
            return new BlackmanHarrisFourTap(builder);
        }

        public static IWindowingRoutine Hann(FourierAnalysisBuilder builder)
        {
            return new Hann(builder);
        }

        public static IWindowingRoutine BlackmanHarrisSevenTap(FourierAnalysisBuilder builder)
        {
            return new BlackmanHarrisSevenTap(builder);
        }

        public static IWindowingRoutine Hamming(FourierAnalysisBuilder builder)
        {
            return new Hamming(builder);
        }

        public static IWindowingRoutine FlatTop(FourierAnalysisBuilder builder)
        {
            return new FlatTop(builder);
        }

        public static IWindowingRoutine LowSidelobe(FourierAnalysisBuilder builder)
        {
            return new LowSidelobe(builder);
        }

        public static IWindowingRoutine ExactBlackman(FourierAnalysisBuilder builder)
        {
            return new ExactBlackman(builder);
        }
        

        public static IWindowingRoutine BlackmanHarris(FourierAnalysisBuilder builder)
        {
            return new BlackmanHarris(builder);
        }

        public static IWindowingRoutine Blackman(FourierAnalysisBuilder builder)
        {
            return new Blackman(builder);
        }
    }
}

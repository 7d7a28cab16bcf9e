/*
 * Factory returning a HarmonicSpurProvider constructed with the value 6.
 */
namespace DortaTor.Analysis.Fft
{
    public class SpurProviders
    {
        public static ISpurProvider<T> HarmonicBands<T>() where  T: IHasSpurs
        {
            return new HarmonicSpurProvider<T>(6);
        }
    }
}

/*
 * Strategy that returns the spur bands to analyze for a given analysis.
 */
namespace FFTAnalysis
{
    public interface ISpurProvider<T>
        where T : IFFTAnalysisWrapper
    {
        ISpur[] GetBands(T fftAnalysis);
    }
}

/*
 * Strategy that picks the largest spur of an analysis.
 */
namespace FFTAnalysis.Interfaces
{
    public interface ILargestSpurCalc<T>
        where T : IFFTAnalysisWrapper
    {
        Spur Calculate(T fftAnalysis);
    }
}

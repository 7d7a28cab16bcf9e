/*
 * Finds the largest spur; NoiseOnlyAnalysis calls it on every read.
 */
namespace Raldaren.FftAnalysis
{
    public interface ILargestSpurCalc<T> where T : IFFTAnalysisWrapper
    {
        Spur Calculate(T fftAnalysis);
    }
}

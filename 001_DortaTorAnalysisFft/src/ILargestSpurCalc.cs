/*
 * Finds one spur in an analysis; NToneFFTAnalysis gives it to its carrier wave analyzer.
 */
namespace DortaTor.Analysis.Fft
{
    public interface ILargestSpurCalc<T> where T : IFFTAnalysisWrapper
    {
        Spur Calculate(T fftAnalysis);
    }
}

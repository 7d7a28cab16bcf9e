/*
 * Supplies spur bands; NToneFFTAnalysis passes it to its exclude-bands analyzer.
 */
namespace Raldaren.FftAnalysis
{
    public interface ISpurProvider<T> where T : IFFTAnalysisWrapper
    {
        ISpur[] GetBands(T fftAnalysis);
    }
}

/*
 * Builds the spur list for an analysis; NToneFFTAnalysis passes it to its exclude-bands analyzer.
 */
namespace DortaTor.Analysis.Fft
{
    public interface ISpurProvider<T> where T : IFFTAnalysisWrapper
    {
        ISpur[] GetBands(T fftAnalysis);
    }
}

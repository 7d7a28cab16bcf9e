/*
 * The NToneFFTAnalysis constructor calls this once and stores the result as its untransformed
 * fundamental tones.
 */
namespace DortaTor.Analysis.Fft
{
    public interface IFundamentalTonesProvider
    {
        double[] GetFundamentalTones(IFFTAnalysisWrapper fftAnalysis);
    }
}

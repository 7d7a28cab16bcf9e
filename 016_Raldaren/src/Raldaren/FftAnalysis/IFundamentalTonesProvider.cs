/*
 * Supplies fundamental tone frequencies; NToneFFTAnalysis calls it once while constructing.
 */
namespace Raldaren.FftAnalysis
{
    public interface IFundamentalTonesProvider
    {
        double[] GetFundamentalTones(IFFTAnalysisWrapper fftAnalysis);
    }
}

/*
 * Per-analysis noise calculations: the floor at a bin, the total noise and the spectral density.
 */
namespace Raldaren.FftAnalysis
{
    public interface INoiseFloorCalc<T> where T : IFFTAnalysisWrapper
    {
        double GetNoiseFloorAtBin(T fftAnalysis, uint binLocation);
        double GetTotalNoiseAmplitude(T fftAnalysis);
        double GetNoiseSpectralDensity(T fftAnalysis);
    }
}

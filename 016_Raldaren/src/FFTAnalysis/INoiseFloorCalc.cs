/*
 * Strategy that derives average bin noise, total noise and noise spectral density from an
 * analysis.
 */
namespace FFTAnalysis
{
    public interface INoiseFloorCalc<T>
        where T : IFFTAnalysisWrapper
    {
        double GetAvgBinNoise(T fftAnalysis);
        double GetTotalNoiseAmplitude(T fftAnalysis);
        double GetNoiseSpectralDensity(T fftAnalysis);
    }
}

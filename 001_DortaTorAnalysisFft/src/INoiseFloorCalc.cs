/*
 * Noise calculations that take the analysis as a parameter; NToneFFTAnalysis hands one to its
 * noise analyzer.
 */
namespace DortaTor.Analysis.Fft
{
    public interface INoiseFloorCalc<T> where T : IFFTAnalysisWrapper
    {
        double GetNoiseFloorAtBin(T fftAnalysis, uint binLocation);

        double GetTotalNoiseAmplitude(T fftAnalysis);

        double GetNoiseSpectralDensity(T fftAnalysis);
    }
}

/*
 * Builds the amplitude spectrum array for a given analysis wrapper.
 */
namespace Raldaren.FftAnalysis
{
    public interface IAmplitudeSpectrumProvider
    {
        double[] GetAmplitudeSpectrum(IFFTAnalysisWrapper fftAnalysis);
    }
}

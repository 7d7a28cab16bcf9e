/*
 * Contract for computing a double amplitude spectrum from an analysis state.
 */
namespace FFTAnalysis
{
    public interface IAmplitudeSpectrumProvider<T>
        where T : IFFTAnalysisWrapper
    {
        double[] GetAmplitudeSpectrum(T analysisState);
    }
}

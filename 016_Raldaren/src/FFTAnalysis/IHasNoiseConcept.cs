/*
 * Adds noise figures: total noise (raw, dBc, dBFS), average bin noise and spectral density.
 */
namespace FFTAnalysis
{
    public interface IHasNoiseConcept : IFFTAnalysisWrapper
    {
        double TotalNoiseAmplitudeRaw { get; }
        double TotalNoiseAmplitudeDBc { get; }
        double TotalNoiseAmplitudeDBFS { get; }
        double AvgBinNoise { get; }
        double NoiseSpectralDensity { get; }
    }
}

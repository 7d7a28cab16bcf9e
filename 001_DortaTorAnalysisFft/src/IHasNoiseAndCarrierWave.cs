/*
 * Joins the carrier wave and noise contracts and adds total noise measured relative to the
 * carrier.
 */
namespace DortaTor.Analysis.Fft
{
    public interface IHasNoiseAndCarrierWave : IHasKnownCarrierWave, IFFTAnalysisWrapper, IHasNoiseConcept
    {
        double TotalNoiseAmplitudeDBc { get; }
    }
}

/*
 * Adds carrier-wave figures to an analysis: carrier amplitude, inconstant error and largest spur,
 * each raw and in decibels, plus a raw-to-dBc conversion.
 */
namespace FFTAnalysis
{
    public interface IHasKnownCarrierWave : IFFTAnalysisWrapper
    {
        double CarrierWaveAmplitudeRaw { get; }
        double CarrierWaveAmplitudeDBFS { get; }
        double InconstantErrorRaw { get; }
        double InconstantErrorDBc { get; }
        double LargestSpurAmplitudeRaw { get; }
        double LargestSpurAmplitudeDBc { get; }

        double ConvertRawAmplitudeToDBc(double rawAmplitude);
    }
}

/*
 * Three selectable rules for a carrier amplitude: sum, greatest, or least component.
 */
namespace Raldaren.FftAnalysis
{
    public enum CarrierWaveAmplitudeCalculators
    {
        SumOfComponentAmplitudes,
        GreatestComponentAmplitude,
        LeastComponentAmplitude
    }
}

/*
 * Names the available analysis presets: single tone, two tone and DAC.
 */
namespace DortaTor.Csa.Analysis.Enumerations
{
    public enum FftAnalysisPresets
    {
        SingleTone,
        TwoTone,
        DAC
    }
}

/*
 * Kinds of FFT analysis: single tone, two tone, bounded two tone, custom.
 */
namespace DortaTor.Csa.Evaluation.Analyzers.Enumerations
{
    public enum FFTAnalysisKind
    {
        SingleTone,
        TwoTone,
        BoundedTwoTone,
        Custom
    }
}

/*
 * NToneFFTAnalysis serves these lists from its exclude-bands analyzer, and its tones getter hands
 * back a copy.
 */
namespace DortaTor.Analysis.Fft
{
    public interface IHasSpurs : IFFTAnalysisWrapper
    {
        ISpur[] SpursWithoutAmplitudes { get; }
        ISpur[] Spurs { get; }
        double[] UntransformedFundamentalTones { get; }
        ISpur[] Fundamentals { get; }
    }
}

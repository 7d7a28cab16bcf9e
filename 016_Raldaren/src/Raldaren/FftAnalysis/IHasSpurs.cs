/*
 * Spur lists and fundamental tones; NToneFFTAnalysis serves them from its exclude-bands analyzer
 * and its tone provider.
 */
namespace Raldaren.FftAnalysis
{
    public interface IHasSpurs : IFFTAnalysisWrapper
    {
        // Spur Properties
        ISpur[] SpursWithoutAmplitudes { get; }
        ISpur[] Spurs { get; }

        double[] UntransformedFundamentalTones { get; }

        ISpur[] Fundamentals { get; }
    }
}

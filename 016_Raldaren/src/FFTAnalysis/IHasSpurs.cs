namespace FFTAnalysis
{
    public interface IHasSpurs : IFFTAnalysisWrapper
    {
        /// <summary>
        /// Spurs without any amplitude information
        /// </summary>
        ISpur[] SpursWithoutAmplitudes { get; }
        /// <summary>
        /// Spurs that are populated with amplitude information
        /// </summary>
        ISpur[] Spurs { get; }
        /// <summary>
        /// The fundamental tones as given, before frequency transformation.
        /// </summary>
        double[] UntransformedFundamentalTones { get; }
        ISpur[] Fundamentals { get; }
    }
}

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// An averaging analyzer that has a RemainingAccumulatedCaptures property
    /// </summary>
    public interface IAveragingAnalyzer
    {
        /// <summary>
        /// Gets the number of captures remaining accumulating before <see cref="IAccumulatingAnalyzer.IsDataReady"/> is true.
        /// </summary>
        int RemainingAccumulatedCaptures { get; }
    }
}

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// An analyzer that returns an IXyAnalysisData object and accumulates multiple captures
    /// Analyzer is not available as an extension
    /// </summary>
    public interface ILinearAccumulatingAnalyzer : IAccumulatingAnalyzer, IMultiAnalyzer, IMultiAnalyzerResults, ISampleAnalyzer<IXyAnalysisData>
    {
        /// <summary>
        /// Gets the number of captures remaining to accumulate
        /// </summary>
        int RemainingAccumulatedCaptures { get; }
    }
}

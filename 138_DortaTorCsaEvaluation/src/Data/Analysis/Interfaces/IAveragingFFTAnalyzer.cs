using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// An analyzer that returns an averaged SampleFrequency object and accumulates multiple captures
    /// Analyzer is not available as an extension
    /// </summary>
    public interface IAveragingFFTAnalyzer : IAccumulatingAnalyzerV2<IXyAnalysisData>, IMultiAnalyzer<IXyAnalysisData>, IMultiAnalyzerResults
    {
        /// <summary>
        /// Gets the number of captures remaining to accumulate
        /// </summary>
        int RemainingAccumulatedCaptures { get; }
    }
}

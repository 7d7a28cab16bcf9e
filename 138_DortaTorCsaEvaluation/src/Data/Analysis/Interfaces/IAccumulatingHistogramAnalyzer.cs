namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    using DortaTor.Csa.Evaluation.Data.Interfaces;

    /// <summary>
    /// Provides an accumulating interface for <see cref="IHistogramAnalyzer" />.
    /// </summary>
    public interface IAccumulatingHistogramAnalyzer : IHistogramAnalyzer, IAccumulatingAnalyzerV2<IXyAnalysisData>, IMultiAnalyzerResults
    {
        /// <summary>
        /// Gets the remaining number of captures required to be accumulated to Analyze the AD7768 data
        /// </summary>
        int RemainingAccumulatedCaptures { get; }
    }
}

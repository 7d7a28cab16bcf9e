namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// A histogram analyzer: the curve for the graphs, and the hit count of each code alone.
    /// </summary>
    public interface IHistogramAnalyzer : ISampleAnalyzer<IXyAnalysisData>
    {
        /// <summary>
        /// Gets the hit count of each code.
        /// </summary>
        new double[] GetAnalyzedData();
    }
}

using DortaTor.Csa.Evaluation.Data.Interfaces;

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// An analyzer that filters a capture in the frequency domain: the filtered samples, and their curve for the graphs.
    /// </summary>
    public interface IInverseFFTAnalyzer : ISampleAnalyzer<IXyAnalysisData>
    {
        /// <summary>
        /// Gets the filtered samples.
        /// </summary>
        new ISampleData GetAnalyzedData();
    }
}

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// A linearity analyzer that averages the curves of several captures.
    /// </summary>
    public interface ILinearAveragingAnalyzer : ILinearAnalysisAnalyzer, IAccumulatingAnalyzer, IMultiAnalyzerResults, IAveragingAnalyzer
    {
    }
}

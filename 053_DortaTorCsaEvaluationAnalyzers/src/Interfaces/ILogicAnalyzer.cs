namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// An analyzer for the logic-analysis view, which draws one trace per bit of the raw samples.
    /// </summary>
    public interface ILogicAnalyzer : ISampleAnalyzer<IXyAnalysisData>
    {
        /// <summary>
        /// Gets the analyzed values.
        /// </summary>
        new double[] GetAnalyzedData();
    }
}

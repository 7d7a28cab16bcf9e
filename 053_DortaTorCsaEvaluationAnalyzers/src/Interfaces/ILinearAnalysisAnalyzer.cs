namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// A linearity (INL/DNL) analyzer: the curve for the graphs, and its values alone.
    /// </summary>
    public interface ILinearAnalysisAnalyzer : ISampleAnalyzer<IXyAnalysisData>
    {
        /// <summary>
        /// Gets the INL or DNL value of each code.
        /// </summary>
        new double[] GetAnalyzedData();
    }
}

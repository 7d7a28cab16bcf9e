namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// Manages the creation and release of ISampleAnalyzer instances.
    /// </summary>
    public interface IAnalyzerFactory
    {
        /// <summary>
        /// Creates or reuses an ISampleAnalyzer instance.
        /// Releases of analyzer instances are managed using <see cref="ReleaseAnalyzer(ISampleAnalyzer)"/>.
        /// </summary>
        /// <param name="extensionId">The analyzer extension ID of the analyzer to get</param>
        /// <returns>An ISampleAnalyzer interface (actual instance is dependent on the analyzer implementation)</returns>
        ISampleAnalyzer GetAnalyzer(string extensionId);

        /// <summary>
        /// Releases an analyzer instance that is no longer needed.
        /// </summary>
        /// <param name="analyzer">The analyzer instance to release</param>
        void ReleaseAnalyzer(ISampleAnalyzer analyzer);
    }
}

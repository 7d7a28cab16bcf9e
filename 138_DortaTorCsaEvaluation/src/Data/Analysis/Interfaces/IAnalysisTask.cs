namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    using DortaTor.Csa.Evaluation.Data.Interfaces;

    /// <summary>
    /// Provides an interface to an analysis task.
    /// </summary>
    public interface IAnalysisTask
    {
        /// <summary>
        /// Gets the analysis id.
        /// </summary>
        string AnalysisId { get; }

        /// <summary>
        /// Gets the <see cref="IAnalysis"/> instance that created the analysis task.
        /// </summary>
        IAnalysis Context { get; }

        /// <summary>
        /// Gets the <see cref="IDataSet"/> instance to analyze.
        /// </summary>
        IDataSet DataSet { get; }

        /// <summary>
        /// Gets a value indicating whether the analysis should refresh any cached analysis.
        /// </summary>
        bool Refresh { get; }

        /// <summary>
        /// Cancels the analysis task.
        /// </summary>
        void Cancel();
    }
}

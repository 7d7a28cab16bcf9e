namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    using System;
    using DortaTor.Csa.Evaluation.Data.Analysis.Enumerations;
    using DortaTor.Csa.Evaluation.Data.Analysis.Exceptions;

    /// <summary>
    /// Provides an interface for running analysis.
    /// </summary>
    public interface IAnalysisRunner
    {
        /// <summary>
        /// Raised when a task is completed.
        /// </summary>
        event EventHandler<AnalysisEventArgs> AnalysisTaskStatusChanged;

        /// <summary>
        /// Starts the analysis task.
        /// </summary>
        /// <param name="context">The <see cref="IAnalysis"/> context.</param>
        /// <param name="dataSetName">The data set name.</param>
        /// <param name="analysisId">The analysis id.</param>
        /// <param name="refresh">True to not use cached analysis results, false to utilize any available cached analysis.</param>
        void StartAnalysis(IAnalysis context, string dataSetName, string analysisId, bool refresh);

        /// <summary>
        /// Waits on the analysis to complete for the specified timeout in milliseconds.
        /// </summary>
        /// <param name="context">The <see cref="IAnalysis"/> context.</param>
        /// <param name="dataSetName">The data set name.</param>
        /// <param name="analysisId">The analysis id.</param>
        /// <param name="milliTimeout">The duration in milliseconds.</param>
        /// <returns><c>true</c>, if the task is completed, otherwise <c>false</c>.</returns>
        bool WaitOnAnalysis(IAnalysis context, string dataSetName, string analysisId, int milliTimeout);

        /// <summary>
        /// Stops the analysis task, if running.
        /// </summary>
        /// <param name="context">The <see cref="IAnalysis"/> context.</param>
        /// <param name="dataSetName">The data set name.</param>
        /// <param name="analysisId">The analysis id.</param>
        void StopAnalysis(IAnalysis context, string dataSetName, string analysisId);
    }
}

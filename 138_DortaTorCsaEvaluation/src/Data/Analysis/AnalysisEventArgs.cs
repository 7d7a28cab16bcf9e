using System;
using DortaTor.Csa.Evaluation.Data.Analysis.Enumerations;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using static DortaTor.Csa.ValidationExtensions;

// ReSharper disable once CheckNamespace
namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    /// <summary>
    /// Indicates events that interact with an <see cref="Interfaces.IAnalysisTask" />
    /// </summary>
    public class AnalysisEventArgs : EventArgs
    {
        public AnalysisEventArgs(AnalysisTaskStatus status, IAnalysisTask task)
        {
            // The status is checked for null as well as the task.
            status.AssertNotNull(nameof(status));
            task.AssertNotNull(nameof(task));
            Status = status;
            Task = task;
        }

        /// <summary>
        /// Gets the <see cref="AnalysisTaskStatus" />
        /// </summary>
        public AnalysisTaskStatus Status { get; }

        /// <summary>
        /// Gets the <see cref="IAnalysisTask" />
        /// </summary>
        public IAnalysisTask Task { get; }
    }
}

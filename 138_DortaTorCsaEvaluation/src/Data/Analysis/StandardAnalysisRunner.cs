using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using DortaTor.Csa.Evaluation.Data.Analysis.Enumerations;
using DortaTor.Csa.Evaluation.Data.Analysis.Exceptions;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;

namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    /// <summary>
    /// Runs analysis tasks for data sets in the background.
    /// </summary>
    public class StandardAnalysisRunner : IAnalysisRunner
    {
        /// <summary>
        /// Value to indicate all Analysis.
        /// </summary>
        public const string AllAnalysisId = "All";

        /// <summary>
        /// Value to indicate analysis is required on all datasets.<see href="AllAnalysisId"/>
        /// </summary>
        public const string AllDataSetsId = "All";

        /// <summary>
        /// Object used for locking.
        /// </summary>
        private readonly object syncObj = new object();

        /// <summary>
        /// List of outstanding analysis tasks.
        /// </summary>
        private readonly List<AnalysisTask> analysisQueue = new List<AnalysisTask>();

        /// <summary>
        /// List of completed analysis tasks.
        /// </summary>
        private readonly List<AnalysisTask> completed = new List<AnalysisTask>();

        /// <summary>
        /// Occurs when an analysis task changes state.
        /// </summary>
        public event EventHandler<AnalysisEventArgs> AnalysisTaskStatusChanged;

        /// <summary>
        /// Initiates an analysis task to run in the background for the specified data set.
        /// </summary>
        /// <param name="context">
        /// The analysis context.<see cref="IAnalysis"/>
        /// </param>
        /// <param name="dataSetName">
        /// The name of the dataset.
        /// </param>
        /// <param name="analysisId">
        /// Id of the analysis to start.
        /// </param>
        /// <param name="refresh">
        /// If true force a refresh and re-analyze the existing data.
        /// </param>
        public void StartAnalysis(IAnalysis context, string dataSetName, string analysisId, bool refresh)
        {
            context.AssertNotNull(nameof(context));
            dataSetName.AssertNotNullOrEmpty(nameof(dataSetName));
            analysisId.AssertNotNullOrEmpty(nameof(analysisId));
            // "All" is used only as a filter when stopping or waiting. A task has to name one real
            // data set.
            if (dataSetName.EqualsOrdinal(AllDataSetsId, true))
            {
                throw new ArgumentException("It is not valid to start analysis for all datasets!", nameof(dataSetName));
            }

            List<AnalysisTask> pending = new List<AnalysisTask>();

            // The context is locked first and the runner lock second. Any other code that takes
            // both locks must use the same order, or the two can deadlock.
            lock (context)
            {
                lock (this.syncObj)
                {
                    // Tasks in both lists count, so a finished task that has not yet been waited
                    // on or stopped still blocks a restart for the same data set and analysis.
                    if (GetQueuedTasks(context, dataSetName, analysisId).Any())
                    {
                        throw AnalysisExceptionExtensions.CreateException(
                            AnalysisError.AlreadyInProgress,
                            "Analysis already in progress for the dataset '" + dataSetName + "'",
                            null);
                    }

                    // LookupDataSet throws when the data set is missing, so the null check below
                    // never finds a missing set.
                    DataSet dataSet = LookupDataSet(context, dataSetName);

                    if (dataSet == null)
                    {
                        // nothing to do
                        return;
                    }

                    IEnumerable<string> ids = AllAnalysisId.EqualsOrdinal(analysisId, true)
                        ? context.AnalyzerIds
                        : Enumerable.Repeat(analysisId, 1);

                    pending.AddRange(
                        ids.Select(id => new AnalysisTask(context, dataSet, id, refresh)));

                    // Tasks that do not need to run go straight to the completed list, so they can
                    // still be waited on and stopped like the others.
                    this.analysisQueue.AddRange(pending.Where(t => t.IsRunRequired));
                    this.completed.AddRange(pending.Where(t => !t.IsRunRequired));
                }
            }

            pending.ForEach(t =>
            {
                // Events are raised outside both locks, so handlers can call back into the runner
                // without deadlocking.
                new AnalysisEventArgs(AnalysisTaskStatus.Started, t).Raise(this, ref this.AnalysisTaskStatusChanged);

                if (t.IsRunRequired)
                {
                    // The continuation is attached before the task starts, so completion is always
                    // reported, even when the task ends at once.
                    t.Task.ContinueWith(this.CompleteTask, TaskScheduler.Default);
                    t.Task.Start();
                }
                else
                {
                    new AnalysisEventArgs(AnalysisTaskStatus.Completed, t).Raise(this, ref this.AnalysisTaskStatusChanged);
                }
            });
        }

        /// <summary>
        /// Stops one or more background analysis tasks for the specified data set.
        /// </summary>
        /// <param name="context">
        /// The analysis context on which the analysis is executed.<see cref="IAnalysis"/>
        /// </param>
        /// <param name="dataSetName">
        /// Name of the dataset.
        /// </param>
        /// <param name="analysisId">
        /// Id of the analysis to stop, if <see cref="AllAnalysisId"/> stop all.
        /// </param>
        public void StopAnalysis(IAnalysis context, string dataSetName, string analysisId)
        {
            context.AssertNotNull(nameof(context));
            dataSetName.AssertNotNullOrEmpty(nameof(dataSetName));
            analysisId.AssertNotNullOrEmpty(nameof(analysisId));

            // The snapshot is taken under the lock so the tasks waited on below are exactly the
            // ones that were removed.
            IEnumerable<AnalysisTask> queued = null;
            lock (this.syncObj)
            {
                queued = GetQueuedTasks(context, dataSetName, analysisId).ToList();
                if (!queued.Any())
                {
                    // Stopping when nothing is queued is not an error. It is only traced.
                    Trace.WriteLine(
                        AnalysisExceptionExtensions.CreateException(
                            AnalysisError.NotStarted,
                            "Could not stop analysis, no analysis for dataset '" + dataSetName + "' in progress!",
                            null));
                }

                queued.ForEach(
                    t =>
                    {
                        t.Cancel();
                        this.analysisQueue.Remove(t);
                        this.completed.Remove(t);
                        t.Dispose();
                    });
            }

            // Wait for cancellation to guarantee all inner tasks are cancelled before new tasks are allowed to run
            this.WaitOnTasks(queued, -1);
        }

        /// <summary>
        /// Waits for the specified background analysis tasks to complete.
        /// </summary>
        /// <param name="context">
        /// The analysis context.<see cref="IAnalysis"/>
        /// </param>
        /// <param name="dataSetName">
        /// Name of the dataset.
        /// </param>
        /// <param name="analysisId">
        /// Id of the analysis to wait on, if <see cref="AllAnalysisId"/> wait on all.
        /// </param>
        /// <param name="milliTimeout">
        /// The Timeout in milli seconds or -1 for infinit.
        /// </param>
        /// <returns>
        /// either true if the dataset has completed or false if it waiting on more analysis.
        /// </returns>
        /// <exception cref="AnalysisException">
        /// If waiting on the analysis tasks failed.
        /// </exception>
        public bool WaitOnAnalysis(IAnalysis context, string dataSetName, string analysisId, int milliTimeout)
        {
            context.AssertNotNull(nameof(context));
            dataSetName.AssertNotNullOrEmpty(nameof(dataSetName));
            analysisId.AssertNotNullOrEmpty(nameof(analysisId));

            IEnumerable<AnalysisTask> queued = null;
            bool? result = null;
            lock (this.syncObj)
            {
                queued = GetQueuedTasks(context, dataSetName, analysisId).ToList();
                // Waiting when nothing is queued only traces. WaitOnTasks then returns true for
                // the empty set.
                if (!queued.Any())
                {
                    Trace.WriteLine(
                        AnalysisExceptionExtensions.CreateException(
                            AnalysisError.NotStarted,
                            "Could not wait on analysis, no analysis for dataset '" + dataSetName + "' in progress!",
                            null));
                }
            }

            try
            {
                result = this.WaitOnTasks(queued, milliTimeout);
                return (bool)result;
            }
            catch (AggregateException ex)
            {
                // The error is Failed when every waited task failed, and Incomplete when only some
                // of them did.
                if (ex.InnerExceptions.Count == queued.Count(t => t.IsRunRequired && t.Task != null))
                {
                    throw AnalysisExceptionExtensions.CreateException(
                        AnalysisError.Failed,
                        string.Empty,
                        ex);
                }

                throw AnalysisExceptionExtensions.CreateException(AnalysisError.Incomplete, string.Empty, ex);
            }
            finally
            {
                // Tasks are cleared after a success or an exception. After a timeout (false) they
                // stay queued so the caller can wait again.
                if (!result.HasValue || result.GetValueOrDefault())
                {
                    lock (this.syncObj)
                    {
                        queued.ForEach(
                            t =>
                            {
                                this.analysisQueue.Remove(t);
                                this.completed.Remove(t);
                                t.Dispose();
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Look up the data set.
        /// </summary>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <param name="dataSetName">
        /// Name of the data set.
        /// </param>
        /// <returns>
        /// The <see cref="DataSet"/>.
        /// </returns>
        /// <exception cref="AnalysisException">
        /// If the dataset is not found.
        /// </exception>
        private static DataSet LookupDataSet(IAnalysis context, string dataSetName)
        {
            // A data set can be named by its display name or by its unique id, and case is ignored
            // in both.
            DataSet data = context.Store.History.FirstOrDefault(
                ds => dataSetName.EqualsOrdinal(ds.Name, true) || dataSetName.EqualsOrdinal(ds.UniqueId, true));
            if (data == null)
            {
                throw AnalysisExceptionExtensions.CreateException(
                    AnalysisError.DataSetNotFound,
                    "Analysis not started, the dataset '" + dataSetName + "' does not exist!",
                    null);
            }

            return data;
        }

        /// <summary>
        /// Gets a list of queued and executing tasks based on the input filter.
        /// </summary>
        /// <param name="context">
        /// The analysis context.<see cref="IAnalysis"/>
        /// </param>
        /// <param name="dataSetName">
        /// Name of the dataset. Use <see cref="AllDataSetsId"/> to return all data sets.
        /// </param>
        /// <param name="analysisId">
        /// Id of the analysis Use <see cref="AllAnalysisId"/> to return all analysis.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/>.
        /// </returns>
        private IEnumerable<AnalysisTask> GetQueuedTasks(IAnalysis context, string dataSetName, string analysisId)
        {
            // The completed list is included so a finished task is still found until it is waited
            // on or stopped.
            IEnumerable<AnalysisTask> queued =
                this.analysisQueue.Concat(this.completed).Where(t => t.Context == context);

            if (!dataSetName.EqualsOrdinal(AllDataSetsId, true))
            {
                // The name filter checks both the display name and the unique id, the same way
                // LookupDataSet does.
                queued = queued.Where(
                    t => t.DataSet.Name.EqualsOrdinal(dataSetName, true) || t.DataSet.UniqueId.EqualsOrdinal(dataSetName, true));
            }

            if (!analysisId.EqualsOrdinal(AllAnalysisId, true))
            {
                queued = queued.Where(t => t.AnalysisId.EqualsOrdinal(analysisId, true));
            }

            return queued;
        }

        private bool WaitOnTasks(IEnumerable<AnalysisTask> tasks, int milliTimeout)
        {
            // Tasks that did not need to run, or have no Task, are skipped. A set with nothing
            // left counts as done right away.
            Task[] analysisTasks =
                tasks.Where(at => at.IsRunRequired).Select(t => t.Task).Where(t => t != null).ToArray();

            return !analysisTasks.Any()
                       ? true
                       : Task.WaitAll(analysisTasks, milliTimeout);
        }

        private void CompleteTask(Task task)
        {
            // The AsyncState of the task holds its AnalysisTask.
            var analysisTask = (AnalysisTask)task.AsyncState;

            lock (this.syncObj)
            {
                // The task is moved to the completed list only if it is still queued. A task that
                // was already removed by StopAnalysis is not put back, but the Completed event is
                // raised anyway.
                if (this.analysisQueue.Remove(analysisTask))
                {
                    this.completed.Add(analysisTask);
                }
            }

            new AnalysisEventArgs(AnalysisTaskStatus.Completed, analysisTask).Raise(this, ref this.AnalysisTaskStatusChanged);
        }
    }
}

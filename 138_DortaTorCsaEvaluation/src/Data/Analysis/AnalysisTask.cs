/*
 * Runs one analysis, identified by AnalysisId, over the series of a data set and merges what it
 * produces back into that set. The constructor calls BuildJobs, which holds locks on the context
 * and the data set while it does one of three things: it marks the task as needing no run, it
 * picks a multi-analyzer and its ordered inputs, or it pairs each allowed source's input series
 * with the analyzer that will process it. When a run is required, a cancellable Task is created
 * around DoAnalysis. DoAnalysis fills a separate DataSet and merges it into the source with
 * overwrite, then releases the job state in its finally block. Dispose does nothing while that
 * Task has not completed.
 */
using DortaTor.Csa.Evaluation.Data.Analysis.Enumerations;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static DortaTor.Csa.CommonExtensions;
using static DortaTor.Csa.ValidationExtensions;

namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    internal class AnalysisTask : IAnalysisTask, IDisposable
    {
        /// <summary>
        /// Copied from cancelSource at construction; when no run is required it stays the default
        /// token.
        /// </summary>
        private readonly CancellationToken token;
        private CancellationTokenSource cancelSource;
        private IMultiAnalyzer multiAnalyzer;
        private IEnumerable<object> multiAnalyzerInputs;

        /// <summary>
        /// Keyed by source path; each value pairs that source's input series with the data target
        /// that will process it. Filled only when the analyzer is not a multi-analyzer.
        /// </summary>
        private StringKeyDictionary<Tuple<object, IDataTarget>> jobs = new StringKeyDictionary<Tuple<object, IDataTarget>>();

        public AnalysisTask(IAnalysis context, IDataSet dataSet, string analysisId, bool refresh)
        {
            context.AssertNotNull(nameof(context));
            dataSet.AssertNotNull(nameof(dataSet));
            Context = context;
            DataSet = dataSet;
            AnalysisId = analysisId;
            Refresh = refresh;
            // BuildJobs reads Context, DataSet, AnalysisId and Refresh, so those must be set
            // first; its IsRunRequired result decides whether a Task and cancel source exist at
            // all.
            BuildJobs();
            if (IsRunRequired)
            {
                cancelSource = new CancellationTokenSource();
                token = cancelSource.Token;
                // The Task is created without being started.
                Task = new Task(this.DoAnalysis, this, token);
            }
        }

        /// <summary>
        /// Starts true and is cleared by BuildJobs when the analysis is disabled, when there are no
        /// multi-analyzer inputs or when no single-analyzer jobs were built; in that case Task and
        /// cancelSource stay null, so Wait and Cancel return early.
        /// </summary>
        internal bool IsRunRequired { get; private set; } = true;

        public IAnalysis Context { get; private set; }

        public IDataSet DataSet { get; private set; }

        public string AnalysisId { get; }

        public bool Refresh { get; }

        internal Task Task { get; private set; }

        public bool Wait(int milliTimeout)
        {
            if (!IsRunRequired)
            {
                return true;
            }
            // Returns false on timeout; if the token is cancelled first, Task.Wait throws
            // OperationCanceledException.
            lock (Task)
            {
                return Task.Wait(milliTimeout, token);
            }
        }

        public void Cancel()
        {
            if (!IsRunRequired)
            {
                return;
            }
            cancelSource.Cancel();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Task.Dispose throws for a task that has not completed, and DoAnalysis still
                // reads these fields, so nothing is released until the run has finished.
                if (Task != null && !Task.IsCompleted)
                {
                    return;
                }
                jobs = null;
                multiAnalyzer = null;
                multiAnalyzerInputs = null;
                DataSet = null;
                Context = null;
                if (cancelSource != null)
                {
                    cancelSource.Dispose();
                    cancelSource = null;
                }

                if (Task != null)
                {
                    Task.Dispose();
                    Task = null;
                }
            }
        }

        private void DoAnalysis(object state)
        {
            DataSet analysisResult = null;
            try
            {
                // Results are gathered in a separate DataSet with the same name, so the source set
                // is touched only by the final merge.
                analysisResult = new DataSet { Name = DataSet.Name };
                if (multiAnalyzer != null)
                {
                    token.ThrowIfCancellationRequested();
                    // All inputs go to ProcessMultiple in one call, in the order BuildJobs gave
                    // them.
                    multiAnalyzer.ProcessMultiple(multiAnalyzerInputs); //must update before reading results
                    foreach (var item in multiAnalyzer.GetMultiAnalyzedPaths())
                    {
                        token.ThrowIfCancellationRequested();
                        analysisResult.StoreSeries(item, AnalysisId, multiAnalyzer);
                        // An analyzer with per-path results stores each path's own entry and skips
                        // paths without one; any other analyzer gives every path the same
                        // GetAnalysisResults collection.
                        if (multiAnalyzer is IMultiAnalyzerResults)
                        {
                            IDeviceParameterCollection parms = null;
                            if ((multiAnalyzer as IMultiAnalyzerResults).ResultsDictionary.TryGetValue(item, out parms))
                            {
                                analysisResult.StoreResults(item, AnalysisId, parms);
                            }
                        }
                        else
                        {
                            analysisResult.StoreResults(item, AnalysisId, multiAnalyzer.GetAnalysisResults());
                        }
                    }
                    // Besides the per-path entries, the multi-analyzer itself is stored under this
                    // fixed key, and that key's filter flag is set to true.
                    analysisResult.StoreSeries("AB4BBA13-1CB3-4E2F-9801-97A62A74A3F9", AnalysisId, multiAnalyzer);
                    analysisResult.SetFilter("AB4BBA13-1CB3-4E2F-9801-97A62A74A3F9", AnalysisId, true);
                }
                else
                {
                    if (jobs.Any())
                    {
                        // Only processing runs in parallel; storing happens afterwards in a single
                        // loop, so only one thread writes to analysisResult. A cancellation thrown
                        // here surfaces from Parallel.ForEach as an AggregateException.
                        Parallel.ForEach(jobs, job =>
                        {
                            token.ThrowIfCancellationRequested();
                            job.Value.Item2.ProcessData(job.Value.Item1);
                        });
                        foreach (var job in jobs)
                        {
                            token.ThrowIfCancellationRequested();
                            analysisResult.StoreSeries(job.Key, AnalysisId, job.Value.Item2);
                            // Targets that are not sample analyzers contribute only their series,
                            // not results.
                            if (job.Value.Item2 is ISampleAnalyzer analyzer)
                            {
                                analysisResult.StoreResults(job.Key, AnalysisId, analyzer.GetAnalysisResults());
                            }
                        }
                    }
                }
                // If nothing was stored, the source data set is left unchanged.
                if (!analysisResult.SeriesSources.Any())
                {
                    return;
                }
                token.ThrowIfCancellationRequested();
                // This uses the same lock that BuildJobs takes on the data set, so the merge does
                // not interleave with job building on that set.
                lock (DataSet)
                {
                    (DataSet as IMergeableDataSet).Merge(analysisResult, MergeOption.Overwrite);
                }
            }
            finally
            {
                // This runs even after a cancellation or an exception, so the jobs and inputs of
                // this instance are used at most once.
                analysisResult = null;
                jobs = null;
                multiAnalyzer = null;
                multiAnalyzerInputs = null;
            }
        }

        private void BuildJobs()
        {
            AnalysisSettingsBase settings;
            lock (Context)
            {
                if (!Context.CheckEnabled(AnalysisId))
                {
                    UpdateSettings();
                    IsRunRequired = false;
                    return;
                }
                // The template's settings decide which sources are allowed and which series is
                // used as input.
                ISampleAnalyzer template = Context.GetAnalyzer(AnalysisId);
                settings = template.Settings as AnalysisSettingsBase;
                if ((multiAnalyzer = template as IMultiAnalyzer) == null)
                {
                    BuildSingleAnalyzerJobs(settings);
                    return;
                }
                lock (DataSet)
                {
                    // A multi-analyzer already stored in the data set under AnalysisId is reused,
                    // so its earlier state carries over; the context's template is used only when
                    // none is stored.
                    multiAnalyzer = DataSet.GetAllSeries<IMultiAnalyzer>(AnalysisId)
                                           .FirstOrDefault(s => s != null) ?? multiAnalyzer;

                    if (multiAnalyzer is IAccumulatingAnalyzer || Refresh)
                    {
                        Context.FastReconfigureAnalyzer(AnalysisId, multiAnalyzer);
                    }

                    // Settings are read again because the chosen analyzer may be the stored one
                    // rather than the template.
                    settings = multiAnalyzer.Settings as AnalysisSettingsBase;
                    // For each allowed source, the input is the series under the first
                    // DependsOnIds entry or else "RawSamples"; null inputs are dropped and the
                    // rest are sorted by the SourceId of the first history entry, with inputs
                    // lacking one placed last. For example, SourceIds 3, none and 1 give the order
                    // 1, 3, none. ToList makes the query run once, while the lock is held.
                    multiAnalyzerInputs = DataSet.SeriesSources
                                                 .Where(s => settings.IsAllowed(s))
                                                 .Select(src => DataSet.GetSeries<object>(src, settings.DependsOnIds.FirstOrDefault() ?? "RawSamples"))
                                                 .Where(s => s != null)
                                                 .OrderBy(s => (s as ISampleData)?.DataHistory?.FirstOrDefault()?.SourceId ?? int.MaxValue)
                                                 .ToList();
                    IsRunRequired = multiAnalyzerInputs.Any();
                    return;
                }
            }
        }

        private IDataTarget UpdateSettings()
        {
            return Context.GetAnalyzer(AnalysisId);
        }

        private void BuildSingleAnalyzerJobs(AnalysisSettingsBase settings)
        {
            lock (DataSet)
            {
                foreach (string analyzerSource in DataSet.SeriesSources.Where((s) => settings.IsAllowed(s)))
                {
                    var buildJob = Tuple.Create(DataSet.GetSeries<object>(analyzerSource, settings.DependsOnIds.FirstOrDefault() ?? "RawSamples"),
                                                DataSet.GetSeries<IDataTarget>(analyzerSource, AnalysisId));
                    if (buildJob.Item1 != null)
                    {
                        // A source with no stored analyzer gets one from the context. A stored
                        // analyzer is reconfigured and rerun only when Refresh is set; otherwise
                        // that source gets no job and its stored series stays as it is.
                        if (buildJob.Item2 == null)
                        {
                            buildJob = Tuple.Create(buildJob.Item1, UpdateSettings());
                            jobs[analyzerSource] = buildJob;
                        }
                        else if (buildJob.Item2 != null && Refresh)
                        {
                            CommonExtensions.RunIfType<ISampleAnalyzer>(buildJob.Item2, (a) => Context.FastReconfigureAnalyzer(AnalysisId, a));
                            jobs[analyzerSource] = buildJob;
                        }
                    }
                }
            }
            IsRunRequired = jobs.Any();
        }
    }
}

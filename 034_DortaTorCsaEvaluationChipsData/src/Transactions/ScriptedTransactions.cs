/*
 * Scriptable, read-only queries against the data set reachable from an object node: one returns
 * the series type IDs, one the source paths, and one the Y values of a single series as text. Each
 * transaction gets its Context, runs DoInvoke, and is then asked for GetResult, which wraps either
 * the collected strings or the transaction's error cause in a remoting response. All three use the
 * same context check and build a DataSetFinder from Context with '*' for both string arguments.
 */
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Parameters;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;


namespace DortaTor.Csa.Evaluation.Chips.Data.Transactions
{
    [Transaction(IsScriptable = true,
        ScriptedName = "GetSeriesTypeIds",
        UpdatesHardware = false, UpdatesDevice = false,
        HelpText = "Return the available series type IDs from the current analysis node data set.")]
    public class GetSeriesTypeIdsTransaction : Transaction, IContextAware, ISerializableResultTransaction
    {
        /// <summary>
        /// Gets the series type IDs found in the data set.
        /// </summary>
        public IEnumerable<String> SeriesTypeIds { get; private set; }

        /// <inheritdoc/>
        public IObjectNode Context { get; set; }

        /// <inheritdoc />
        public IResponseItem GetResult()
        {
            // If an exception was recorded, it takes precedence over any partial result, and the
            // caller gets an execution error carrying ErrorCause instead of a value list.
            if (HasException)
            {
                return new ErrorResponseItem(RemotingErrorCode.TransactionExecutionError, this.ErrorCause);
            }
            // SeriesTypeIds is null here when the finder had no Service, because the lookup below
            // uses a null-conditional access.
            return new MultiValueResultItem(SeriesTypeIds);
        }

        protected override void DoInvoke()
        {
            if (Context == null)
                throw new InvalidOperationException("Context is null, no device or analysis node was found. Could not get series type IDs!");

            // A Context that is not itself an analysis node is accepted only if at least one of
            // its direct children is one; otherwise the same message as for a null Context is
            // thrown.
            if ((Context is IAnalysisNode) == false)
            {
                var node = Context.Children.OfType<IAnalysisNode>().FirstOrDefault();
                if (node != null)
                {
                    GetSeriesTypeIds();
                    return;
                }

                throw new InvalidOperationException("Context is null, no device or analysis node was found. Could not get series type IDs!");
            }
            GetSeriesTypeIds();
        }


        private void GetSeriesTypeIds()
        {
            var dataSetFinder = new DataSetFinder(Context, "*", "*");
            // When Service is null, SeriesTypeIds is left null rather than empty.
            SeriesTypeIds = dataSetFinder.Service?.SeriesTypeIds;
        }
    }

    [Transaction(IsScriptable = true,
        ScriptedName = "GetSourcePaths",
        HelpText = "Return the available source paths from the current analysis node data set.")]
    public class GetSourcePathsTransaction : Transaction, IContextAware, ISerializableResultTransaction
    {
        /// <summary>
        /// Gets the source paths found in the data set.
        /// </summary>
        public IEnumerable<String> SourcePaths { get; private set; }

        /// <inheritdoc/>
        public IObjectNode Context { get; set; }

        /// <inheritdoc />
        public IResponseItem GetResult()
        {
            if (HasException)
            {
                return new ErrorResponseItem(RemotingErrorCode.TransactionExecutionError, this.ErrorCause);
            }
            return new MultiValueResultItem(SourcePaths);
        }

        /// <summary>
        /// The same context rule applies as in GetSeriesTypeIdsTransaction: Context itself, or one
        /// of its direct children, must be an analysis node.
        /// </summary>
        protected override void DoInvoke()
        {
            if (Context == null)
                throw new InvalidOperationException("Context is null, no device or analysis node was found. Could not get source paths!");

            if ((Context is IAnalysisNode) == false)
            {
                var node = Context.Children.OfType<IAnalysisNode>().FirstOrDefault();
                if (node != null)
                {
                    GetSeriesSources();
                    return;
                }

                throw new InvalidOperationException("Context is null, no device or analysis node was found. Could not get source paths!");
            }
            GetSeriesSources();
        }

        private void GetSeriesSources()
        {
            var dataSetFinder = new DataSetFinder(Context, "*", "*");
            // SeriesSources of the found data set; this is null when no data set service was
            // found.
            SourcePaths = dataSetFinder.Service?.SeriesSources;
        }
    }

    [Transaction(IsScriptable = true,
        ScriptedName = "GetDataSeries",
        UpdatesHardware = false, UpdatesDevice = false,
        HelpText = "Return the data results from a selected DataSet as a list.")]
    public class GetDataSeriesTransaction : Transaction, IContextAware, ISerializableResultTransaction
    {
        /// <inheritdoc/>
        public IObjectNode Context { get; set; }

        /// <summary>
        /// Gets the DataSet results from a DataSet search
        /// </summary>
        /// <value>The DataSet results.</value>
        public IEnumerable<String> DataSetResults { get; private set; }

        /// <summary>
        /// ScriptOrder makes this the first script argument and SeriesTypeId the second. Together
        /// they select the one series that GetSeriesData reads, and both default to empty strings.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1,
            HelpText = "The path of the data store, or the path tail if it is sufficiently unique",
            DefaultValue = "")]
        public string SourcePath { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2,
            HelpText = "The path of the data store, or the path tail if it is sufficiently unique",
            DefaultValue = "")]
        public string SeriesTypeId { get; set; }

        /// <inheritdoc />
        public IResponseItem GetResult()
        {
            if (HasException)
            {
                return new ErrorResponseItem(RemotingErrorCode.TransactionExecutionError, this.ErrorCause);
            }
            return new MultiValueResultItem(DataSetResults);
        }

        protected override void DoInvoke()
        {
            if (Context == null)
                throw new InvalidOperationException("Context is null, no device or analysis node was found. Could not get series data!");

            if ((Context is IAnalysisNode) == false)
            {
                var node = Context.Children.OfType<IAnalysisNode>().FirstOrDefault();
                if (node != null)
                {
                    GetSeriesData();
                    return;
                }

                throw new InvalidOperationException("Context is null, no device or analysis node was found. Could not get series data!");
            }
            GetSeriesData();
        }

        private void GetSeriesData()
        {
            var dataSetFinder = new DataSetFinder(Context, "*", "*");
            var dataset = dataSetFinder.Service;

            // The null-conditional stops the whole chain when there is no data set, so
            // DataSetResults becomes null. Otherwise each Y value is formatted with the invariant
            // culture, so a value such as 2.5 becomes "2.5" whatever the host locale. Select is
            // deferred, so the formatting happens only when the result is enumerated.
            DataSetResults = dataset?.GetSeries<Evaluation.Data.Interfaces.ISampleData>(SourcePath, this.SeriesTypeId).YData.Select(y => y.ToString(CultureInfo.InvariantCulture));
        }
    }
}

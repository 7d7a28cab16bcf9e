/*
 * Keeps a sliding window of integral non-linearity curves for each data source and publishes their
 * mean as one XY series per source. ProcessMultiple resets per-batch state and records each item's
 * source path, then hands each item to the base ProcessData. GenerateAnalysis turns each histogram
 * into an INL curve, queues it under the source id, and averages once the window holds
 * AveragingIterations captures; until then it publishes a placeholder. Parameters reported with an
 * index are also grouped per source path in ResultsDictionary, using the path most recently set by
 * ProcessMultiple.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    /// <summary>
    /// Analyzer that averages a set of data and applies the integral non-linearity calculations.
    /// </summary>
    /// <remarks>
    /// Doesn't work well with high resolution parts (24-bit).
    /// Replaced by INLAccumulatingAnalyzer.
    /// </remarks>
    [Obsolete("Doesn't work well with high resolution parts (24-bit). Replaced by INLAccumulatingAnalyzer")]
    public class INLAveragingAnalyzer : INLAnalyzer, ILinearAveragingAnalyzer
    {
        private readonly ILinearAnalysisSettings settings;
        private readonly AccumulationManager accumulationManager;

        /// <summary>
        /// Starts at 0, so the first batch with a non-zero iteration count always triggers a Reset.
        /// </summary>
        private int previousNumberOfCaptures;

        /// <summary>
        /// Set while ProcessMultiple walks its items; AddParameterToCollection files indexed
        /// parameters under this key.
        /// </summary>
        private string activeSourcePath;
        private readonly List<string> paths = new List<string>();
        private readonly List<XyAnalysisData> multiXyResultData = new List<XyAnalysisData>();
        /// <summary>
        /// One queue per SourceId, each holding at most AveragingIterations INL curves, oldest
        /// first.
        /// </summary>
        private readonly Dictionary<int, Queue<IEnumerable<double>>> inputData = new Dictionary<int, Queue<IEnumerable<double>>>();

        private Dictionary<string, IDeviceParameterCollection> resultsDictionary = new Dictionary<string, IDeviceParameterCollection>();

        /// <summary>
        /// Initializes a new instance of the <see cref="INLAveragingAnalyzer"/> class.
        /// </summary>
        /// <param name="settings">The analysis settings.</param>
        public INLAveragingAnalyzer(ILinearAnalysisSettings settings)
            : base(settings)
        {
            accumulationManager = new AccumulationManager();

            settings.AssertNotNull(nameof(settings));
            this.settings = settings;
        }

        /// <inheritdoc/>
        public int RemainingAccumulatedCaptures => accumulationManager.GetRemainingAccumulatedCaptures(settings.AveragingIterations);

        /// <inheritdoc/>
        /// <remarks>
        /// No specified limit to the number of captures.
        /// </remarks>
        public int? Capacity => null;

        /// <inheritdoc/>
        public Dictionary<string, IDeviceParameterCollection> ResultsDictionary => resultsDictionary;

        /// <inheritdoc/>
        public IEnumerable<object> GetMultiAnalyzedData()
        {
            // Returns the live list, so a later ProcessMultiple changes what a caller already
            // holds.
            return multiXyResultData;
        }

        /// <inheritdoc/>
        public IEnumerable<string> GetMultiAnalyzedPaths()
        {
            return paths;
        }

        /// <inheritdoc/>
        public IEnumerable<object> GetNextMultiAnalyzedData()
        {
            return GetMultiAnalyzedData();
        }

        /// <inheritdoc/>
        public void ProcessMultiple(IEnumerable<object> data)
        {
            // Items that are not ISampleData are dropped without notice.
            ProcessMultiple(data.OfType<ISampleData>());
        }

        /// <inheritdoc/>
        public void ProcessMultiple(IEnumerable<ISampleData> data)
        {
            // A changed window size drops every queued capture, because old queues were filled for
            // a different count.
            if (previousNumberOfCaptures != settings.AveragingIterations)
            {
                Reset();
                previousNumberOfCaptures = settings.AveragingIterations;
            }

            paths.Clear();
            resultsDictionary.Clear();
            ResetResults();

            foreach (var item in data)
            {
                // Items without history are still processed, but they keep the previous item's
                // source path.
                if (item.DataHistory?.Any() == true)
                {
                    var metaData = new DataMetaInformation(item.DataHistory.First());
                    activeSourcePath = metaData.SourcePath;
                    paths.Add(metaData.SourcePath);
                }

                ProcessData(item);
            }
        }

        /// <summary>
        /// Resets averaging calculations.
        /// </summary>
        public void Reset()
        {
            accumulationManager.Reset();
            inputData.Clear();
        }

        /// <inheritdoc/>
        protected override void GenerateAnalysis(IDataMetaInformation metaData, IEnumerable<double> codes, IEnumerable<int> histCountData)
        {
            // The constructor computes at once and throws ArgumentOutOfRangeException when the
            // histogram is too short for the configured truncation.
            var calculator = new LinearityAnalysisCalculator(histCountData.ToArray(), settings.Truncation, settings.FullCodes);

            if (!inputData.TryGetValue(metaData.SourceId, out var queue))
            {
                queue = inputData[metaData.SourceId] = new Queue<IEnumerable<double>>();
            }

            QueueLatestCapture(calculator, ref queue);

            // Trims the queue to the window size, so the newest AveragingIterations captures
            // remain.
            while (queue.Count > settings.AveragingIterations)
            {
                queue.Dequeue();
            }

            if (queue.Count == settings.AveragingIterations)
            {
                // The series name is the last dot-separated segment of the path, e.g. "a.b.c"
                // gives "c".
                GenerateXyData(metaData.SourcePath.Split('.').Last(), codes, AverageResults(ref queue));
            }
            else
            {
                // Until the window is full, the source gets a one-point zero series rather than a
                // partial average.
                AddDummyData(metaData.SourcePath.Split('.').Last());
            }

            accumulationManager.NotifyDataAdded(metaData.SourceId, metaData.UniqueId, settings.AveragingIterations);
        }

        /// <inheritdoc/>
        protected override void AddParameterToCollection(string name, string id, double data, IValidator<double> validator, int index)
        {
            // An index of -1 marks a parameter that goes only to the base collection, with no
            // per-source copy.
            if (index == -1)
            {
                base.AddParameterToCollection(name, id, data, validator, index);
                return;
            }

            // The base collection gets the id prefixed with the index, e.g. index 2 and id "max"
            // give "2-max", while the per-source collection keeps the plain id.
            base.AddParameterToCollection(name, $"{index}-{id}", data, validator, index);
            if (!resultsDictionary.ContainsKey(activeSourcePath))
            {
                resultsDictionary.Add(activeSourcePath, new DeviceParameterCollection());
            }

            (resultsDictionary[activeSourcePath] as DeviceParameterCollection).Add(new AnalysisResultParameter<double>(name, id, data, validator, index));
        }

        /// <summary>
        /// Queues the latest captures into the queue.
        /// </summary>
        /// <param name="calculator">The <see cref="LinearityAnalysisCalculator"/> containing the latest capture.</param>
        /// <param name="queue">The queue containing the captures.</param>
        protected virtual void QueueLatestCapture(LinearityAnalysisCalculator calculator, ref Queue<IEnumerable<double>> queue)
        {
            // Only the INL curve is kept; the calculator's DNL result is discarded.
            queue.Enqueue(calculator.INLResult);
        }

        /// <inheritdoc/>
        protected override void GenerateXyData(string name, IEnumerable<double> codes, IEnumerable<double> resultsData)
        {
            // Replaces any earlier series of the same name, so each source has one entry.
            multiXyResultData.RemoveAll(x => x.Name == name);
            multiXyResultData.Add(new XyAnalysisData(name, "Codes", $"INL ({YUnits})", codes, resultsData));
            AssignMaxAndMin(ref resultsData);
        }

        /// <summary>
        /// Averages all the captures together.
        /// </summary>
        /// <param name="pastResults">The <see cref="Queue{T}"/> containing the captures.</param>
        /// <returns>The resulting collection.</returns>
        private IEnumerable<double> AverageResults(ref Queue<IEnumerable<double>> pastResults)
        {
            var totalIterations = pastResults.Count();
            // Curves may differ in length; the output takes the longest one.
            var arrayLength = pastResults.Max(l => l.Count());
            var accumulatedValues = new double[arrayLength];

            // Each curve is added element-wise from index 0, so shorter curves add nothing to the
            // trailing slots.
            pastResults.ForEach(data =>
            {
                var index = 0;
                data.ForEach(item => accumulatedValues[index++] += item);
            });

            // Every slot is divided by the full capture count, e.g. [1,3] and [3,5,2] sum to
            // [4,8,2] and average to [2,4,1].
            return accumulatedValues.Select(v => v / totalIterations);
        }

        /// <summary>
        /// Adds dummy data to the results.
        /// </summary>
        /// <param name="name">The <see cref="XyAnalysisData.Name"/>.</param>
        private void AddDummyData(string name)
        {
            // One zero point is used as both the code and the value axis of the placeholder.
            var dummyData = new List<double>() { 0 };
            multiXyResultData.RemoveAll(d => d.Name.EqualsOrdinal(name));
            multiXyResultData.Add(new XyAnalysisData(name, "Codes", "INL", dummyData, dummyData));
        }
    }
}

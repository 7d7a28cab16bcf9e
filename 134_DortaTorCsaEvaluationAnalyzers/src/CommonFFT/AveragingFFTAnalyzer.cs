/*
 * Computes FFT results for several capture sources at once, averaging each source's time-domain
 * captures in its own FourierAnalysisBuilder keyed by source id. ProcessMultiple takes each sample
 * item in turn, records its source path in activeSourcePath, then hands it to the base
 * ProcessData. The overrides below use that shared path to file the resulting XY data and
 * parameters per source. ProcessMultiple clears only results, so averaging carries on across
 * calls, while Reset also drops the builders and the accumulated capture counts.
 */
namespace DortaTor.Csa.Evaluation.Analyzers.CommonFFT
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Analysis.Fft;
    using DortaTor.Csa.Evaluation.Analyzers.Settings;
    using DortaTor.Csa.Evaluation.Data;
    using DortaTor.Csa.Evaluation.Data.Analysis;
    using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Numerics;
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// Uses a common set of settings and schema setup to generate FFT analysis for multiple SigmaStudio devices.
    /// </summary>
    public class AveragingFFTAnalyzer : CommonFFTAnalyzer, IAveragingFFTAnalyzer
    {
        #region Fields

        private readonly ConfigurationSettings settings;

        private readonly AccumulationManager accumulationManager;

        /// <summary>
        /// Source path of the item being processed. An item without DataHistory keeps the previous
        /// item's path, so its results land under that key.
        /// </summary>
        private string activeSourcePath;

        /// <summary>
        /// One builder per source id, so each source averages its own captures independently.
        /// </summary>
        private readonly Dictionary<int, FourierAnalysisBuilder> builderDict = new Dictionary<int, FourierAnalysisBuilder>();

        /// <summary>
        /// Latest XY result per source path. A later result for the same path replaces the earlier
        /// one.
        /// </summary>
        private readonly StringKeyDictionary<IXyAnalysisData> multiXyResultData = new StringKeyDictionary<IXyAnalysisData>();
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AveragingFFTAnalyzer" /> class.
        /// </summary>
        /// <param name="settings">
        /// FFT Analyzer settings
        /// </param>
        public AveragingFFTAnalyzer(AveragingFFTSettings settings)
            : base(settings, false)
        {
            this.accumulationManager = new AccumulationManager();
            settings.AssertNotNull("settings");
            this.settings = settings.Settings;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the Analyzer Results Dictionary
        /// </summary>
        public Dictionary<string, IDeviceParameterCollection> ResultsDictionary { get; } = new StringKeyDictionary<IDeviceParameterCollection>();

        /// <inheritdoc />
        public int RemainingAccumulatedCaptures
        {
            get
            {
                // Uses the averaging iteration count from GetAveragingIterationsRequired, which
                // defaults to 5.
                return this.accumulationManager.GetRemainingAccumulatedCaptures(this.GetAveragingIterationsRequired());
            }
        }

        /// <inheritdoc />
        public int? Capacity => null;
        #endregion
        public IEnumerable<IXyAnalysisData> GetMultiAnalyzedData()
        {
            // Ordered by source path and copied into a read-only list, so later clears do not
            // change what callers already hold.
            return this.multiXyResultData.OrderBy(d => d.Key).Select(d => d.Value).ToList().AsReadOnly();
        }

        /// <inheritdoc />
        public IEnumerable<string> GetMultiAnalyzedPaths()
        {
            return this.multiXyResultData.OrderBy(d => d.Key).Select(d => d.Key).ToList().AsReadOnly();
        }

        /// <inheritdoc />
        IEnumerable<object> IMultiAnalyzer.GetMultiAnalyzedData()
        {
            return this.GetMultiAnalyzedData();
        }

        /// <inheritdoc />
        void IMultiDataTarget.ProcessMultiple(IEnumerable<object> data)
        {
            // Items that are not ISampleData are silently dropped.
            this.ProcessMultiple(data.OfType<ISampleData>());
        }

        /// <inheritdoc />
        IEnumerable<object> IAccumulatingAnalyzer.GetNextMultiAnalyzedData()
        {
            return this.GetNextMultiAnalyzedData();
        }

        /// <inheritdoc />
        public IEnumerable<IXyAnalysisData> GetNextMultiAnalyzedData()
        {
            // This analyzer never yields incremental results, so the sequence is always empty.
            return Enumerable.Empty<IXyAnalysisData>();
        }

        #region IMultiDataTarget Methods

        /// <inheritdoc />
        public void ProcessMultiple(IEnumerable<ISampleData> data)
        {
            // set the desired data to be visible
            this.multiXyResultData.Clear();
            this.ResultsDictionary.Clear();
            // Builders and accumulation counts are left intact here, so the averaging queues keep
            // growing across successive batches.
            this.ResetResults();
            foreach (var analysisData in data)
            {
                // Ensure proper metadata for multi-data sources is assigned
                if (analysisData.DataHistory != null && analysisData.DataHistory.Any())
                {
                    // Takes the source path from the metadata of the first history entry only.
                    var dataMetaInformation = new DataMetaInformation(analysisData.DataHistory.First());
                    this.activeSourcePath = dataMetaInformation.SourcePath;
                }

                this.ProcessData(analysisData);
            }
        }
        #endregion

        /// <inheritdoc />
        public void Reset()
        {
            this.multiXyResultData.Clear();
            this.builderDict.Clear();
            this.accumulationManager.Reset();
            this.ResetResults();
        }

        #region Protected Methods
        protected override IXyAnalysisData DoGetXyAnalyzedData()
        {
            var multiXyDatas = this.GetMultiAnalyzedData();
            // Skip(1).Any() detects a second item without counting the whole list. With no items,
            // FirstOrDefault returns null.
            if (multiXyDatas.Skip(1).Any())
            {
                throw new InvalidOperationException("More than one data item is available, call GetMultiAnalyzedData instead!");
            }

            return multiXyDatas.FirstOrDefault();
        }

        /// <inheritdoc />
        protected override double[] DoGetFFTYData()
        {
            IXyAnalysisData multiXyDatas = this.DoGetXyAnalyzedData();
            return multiXyDatas.YData.ToArray(multiXyDatas.Count);
        }

        /// <inheritdoc />
        protected override void AddParameterToCollection(string name, string id, double data, IValidator<double> validator, int index)
        {
            // An index of -1 goes only to the base collection and is not recorded in
            // ResultsDictionary.
            if (index == -1)
            {
                base.AddParameterToCollection(name, id, data, validator, index);
                return;
            }

            // The base collection gets the id prefixed with the index, for example index 2 and id
            // "Pow" become "2-Pow", which keeps ids from different indices apart. The per-source
            // copy below keeps the plain id.
            base.AddParameterToCollection(name, index + "-" + id, data, validator, index);

            // Creates the collection for a source path on first use.
            if (!this.ResultsDictionary.TryGetValue(this.activeSourcePath, out IDeviceParameterCollection deviceParameters))
            {
                deviceParameters = new DeviceParameterCollection();
                this.ResultsDictionary.Add(this.activeSourcePath, deviceParameters);
            }

            ((DeviceParameterCollection)deviceParameters).Add(new AnalysisResultParameter<double>(name, id, data, validator, index));
        }

        /// <inheritdoc />
        protected override void GenerateXyResultData(string name, IEnumerable<IXyNote> notes, double[] yData)
        {
            this.multiXyResultData[this.activeSourcePath] = new XyAnalysisData(name, "Frequency Bin", "Amplitude", Enumerable.Range(0, yData.Length).Select(d => (double)d), yData, notes, yData.Length);
        }

        /// <inheritdoc />
        protected override void AddData(double[] doubleData, int sourceId, Guid dataId)
        {
            // A repeated (sourceId, dataId) pair is logged and ignored, so the same capture is not
            // averaged twice.
            if (!this.accumulationManager.GetShouldAddData(sourceId, dataId))
            {
                TraceLogger.WriteLine($"Data from SourceId={sourceId} was already enqueued!");
                return;
            }

            var averageIterationsRequired = this.GetAveragingIterationsRequired();
            // numItemsInQueue reports how many captures the builder now holds for averaging.
            this.Builder.EnqueueTimeDomainData(doubleData, averageIterationsRequired, out var numItemsInQueue);

            // A queue of one while captures were already counted means the builder restarted its
            // queue, which the log message attributes to a change in sample count. The source's
            // count is then reset to match.
            if (numItemsInQueue == 1 && this.accumulationManager.GetAccumulatedCaptures(sourceId) != 0)
            {
                TraceLogger.WriteLine($"Averaging reset for SourceId={sourceId}, number of samples changed!");
                this.accumulationManager.Reset(sourceId);
            }

            // Records the capture against the source so RemainingAccumulatedCaptures can count
            // down toward the required iterations.
            this.accumulationManager.NotifyDataAdded(sourceId, dataId, averageIterationsRequired);
        }

        /// <inheritdoc />
        protected override FourierAnalysisBuilder GetFourierAnalysisBuilder(int sourceId, Guid dataId, bool isDataValid)
        {
            // We still reset data since we are storing an FFT result which could be a different FFT analysis if at least one
            // of the multi analyzers is different from the rest (SourceID is different)
            if (!isDataValid)
            {
                // Invalid data discards every source's builder and count, not just this source's,
                // so all sources restart averaging.
                this.builderDict.Clear();
                this.accumulationManager.Reset();
            }

            // Get the FFT analaysis for the requested SourceId
            if (this.builderDict.TryGetValue(sourceId, out var builder))
            {
                return builder;
            }

            // Otherwise create and store an FFT analysis specific to the SourceId
            return this.builderDict[sourceId] = new FourierAnalysisBuilder();
        }

        private int GetAveragingIterationsRequired()
        {
            // Falls back to 5 iterations when the settings are not FFTSettings.
            return (this.Settings as FFTSettings)?.AveragingIterations ?? 5;
        }
        #endregion
    }
}

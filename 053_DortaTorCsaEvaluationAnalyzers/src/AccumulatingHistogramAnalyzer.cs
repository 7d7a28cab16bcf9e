/*
 * Accumulates histogram code data over a set number of captures for each source, on top of the
 * base histogram analysis. ProcessMultiple discards all state when the capture setting changes,
 * records each sample's source path, then passes the sample to the base ProcessData. GetCodes
 * keeps a queue of recent code sets per source id and returns them merged, using
 * AccumulationManager to skip a capture whose unique id repeats. AddParameterToCollection files
 * indexed parameters under the active source path in ResultsDictionary, and GenerateXyData stores
 * one trimmed XY plot per name in multiXyResultData.
 */
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    public class AccumulatingHistogramAnalyzer : HistogramAnalyzer, IAccumulatingHistogramAnalyzer, IMultiAnalyzerResults
    {
        /// <summary>
        /// Maps a source path to the parameters added for it during the current ProcessMultiple
        /// call; it is emptied at the start of each call.
        /// </summary>
        public Dictionary<string, IDeviceParameterCollection> ResultsDictionary { get; } = new Dictionary<string, IDeviceParameterCollection>();

        private readonly AccumulationManager accumulationManager;
        private readonly AccumulatingHistogramSettings settings;

        /// <summary>
        /// Capture count seen by the last ProcessMultiple; it starts at 0, so the first call with a
        /// nonzero setting runs Reset.
        /// </summary>
        private int previousNumberOfCaptures;
        /// <summary>
        /// Source path of the sample being processed; AddParameterToCollection uses it as the
        /// ResultsDictionary key.
        /// </summary>
        private string activeSourcePath;
        private readonly List<string> paths = new List<string>();

        private readonly List<XyAnalysisData> multiXyResultData = new List<XyAnalysisData>();
        public AccumulatingHistogramAnalyzer(AccumulatingHistogramSettings settings) : base(settings)
        {
            settings.AssertNotNull(nameof(settings));
            this.accumulationManager = new AccumulationManager();
            this.settings = settings;
        }

        /// <summary>
        /// Required captures minus the fewest accumulated by any source, never below 0.
        /// </summary>
        public int RemainingAccumulatedCaptures => accumulationManager.GetRemainingAccumulatedCaptures(GetHistogramCapturesRequired());

        public int? Capacity => null;

        /// <summary>
        /// Per source id, the most recent code sets, at most NumberOfCaptures of them, oldest
        /// first.
        /// </summary>
        readonly Dictionary<int, Queue<IEnumerable<double>>> inputData = new Dictionary<int, Queue<IEnumerable<double>>>();
        public void ProcessMultiple(IEnumerable<ISampleData> data)
        {
            // A changed capture setting drops all accumulated data, so no sets gathered under the
            // old limit are reused.
            if (previousNumberOfCaptures != GetHistogramCapturesRequired())
            {
                Reset();
                previousNumberOfCaptures = GetHistogramCapturesRequired();
            }

            paths.Clear();
            ResultsDictionary.Clear();
            ResetResults();

            foreach (var sample in data)
            {
                // A sample without history adds no path and leaves activeSourcePath at the
                // previous sample's value.
                if (sample.DataHistory != null && sample.DataHistory.Any())
                {
                    var info = new DataMetaInformation(sample.DataHistory.First());
                    activeSourcePath = info.SourcePath;
                    paths.Add(info.SourcePath);
                }

                ProcessData(sample);
            }
        }

        public void ProcessMultiple(IEnumerable<object> data)
        {
            ProcessMultiple(data.OfType<ISampleData>());
        }

        public IEnumerable<IXyAnalysisData> GetMultiAnalyzedData()
        {
            return multiXyResultData.AsReadOnly();
        }

        IEnumerable<object> IMultiAnalyzer.GetMultiAnalyzedData()
        {
            return GetMultiAnalyzedData();
        }

        public IEnumerable<string> GetMultiAnalyzedPaths()
        {
            // Returns a copy, so later clearing of paths does not change the returned sequence.
            return paths.ToList().AsReadOnly();
        }

        public IEnumerable<IXyAnalysisData> GetNextMultiAnalyzedData()
        {
            return Enumerable.Empty<IXyAnalysisData>();
        }

        IEnumerable<object> IAccumulatingAnalyzer.GetNextMultiAnalyzedData()
        {
            return GetNextMultiAnalyzedData();
        }

        /// <summary>
        /// Clears accumulation counts, base results, plots, queued codes and paths;
        /// ResultsDictionary is not cleared here.
        /// </summary>
        public void Reset()
        {
            accumulationManager.Reset();
            ResetResults();
            multiXyResultData.Clear();
            inputData.Clear();
            paths.Clear();
        }

        protected override IEnumerable<double> GetCodes(ISampleData data)
        {
            // Only the first history entry supplies the source id and unique id.
            var dataMetaInfo = data.DataHistory?.Select(d => new DataMetaInformation(d)).FirstOrDefault();
            if (dataMetaInfo == null)
            {
                throw new InvalidOperationException("No metadata defined for data");
            }

            var codes = base.GetCodes(data);

            // Retrieve last N hit sets
            Queue<IEnumerable<double>> dataSet = null;
            if (!inputData.TryGetValue(dataMetaInfo.SourceId, out dataSet))
            {
                dataSet = inputData[dataMetaInfo.SourceId] = new Queue<IEnumerable<double>>();
            }

            // A unique id that repeats the last one seen for this source is not queued again, so
            // reprocessing one capture does not count it twice; the existing queue is still
            // returned.
            if (accumulationManager.GetShouldAddData(dataMetaInfo.SourceId, dataMetaInfo.UniqueId))
            {
                dataSet.Enqueue(codes);
                // Example: with NumberOfCaptures 3, a fourth new set pushes out the first, leaving
                // three.
                while (dataSet.Count > GetHistogramCapturesRequired())
                {
                    // dequeue oldest set
                    dataSet.Dequeue();
                }

                // Passing the required count as the cap keeps the manager's tally from exceeding
                // the queue length.
                accumulationManager.NotifyDataAdded(dataMetaInfo.SourceId, dataMetaInfo.UniqueId, GetHistogramCapturesRequired());
            }

            // Concatenates every queued set, oldest first, so the histogram covers up to N
            // captures.
            return dataSet?.SelectMany(x => x) ?? Enumerable.Empty<double>();
        }

        protected override void AddParameterToCollection(string name, string id, double data, IValidator<double> validator, int index)
        {
            // Index -1 goes only to the base collection, unprefixed and not recorded per source.
            if (index == -1)
            {
                base.AddParameterToCollection(name, id, data, validator, index);
                return;
            }

            var tempId = id;
            // The base collection gets ids such as "2-X" for id "X", which keeps indexed entries
            // distinct, while the per-source copy keeps the plain id.
            id = index + "-" + id;
            base.AddParameterToCollection(name, id, data, validator, index);
            if (!ResultsDictionary.TryGetValue(activeSourcePath, out var paramCollection))
            {
                paramCollection = new DeviceParameterCollection();

                ResultsDictionary.Add(activeSourcePath, paramCollection);
            }

            ((DeviceParameterCollection)paramCollection).Add(new AnalysisResultParameter<double>(name, tempId, data, validator, index));
        }

        protected override object DoGetAnalyzedData()
        {
            return GetAnalyzedData();
        }

        protected override void GenerateXyData(string name, double[] histData, IEnumerable<double> histBins)
        {
            // Trim out zero leading and trailing values
            int nLeadingZeros = histData.TakeWhile(v => v == 0).Count();
            // Example: for [0,0,3,5,0] there are 2 leading zeros, and if CountTrailingZeros
            // returns 1, numPoints is 2 and only 3 and 5 are kept.
            int nTrailingZeros = CountTrailingZeros(histData);

            int numPoints = histData.Length - (nLeadingZeros + nTrailingZeros);

            // If picture is all zero, no need to trim
            if (numPoints <= 0)
            {
                nLeadingZeros = 0;
                numPoints = histData.Length;
            }

            // Gotta add additional zero value for differential valued hist data
            IEnumerable<double> trimmedData = histData.Skip(nLeadingZeros).Take(numPoints).Append(0);

            IEnumerable<double> xBins;
            if (settings.GroundedInputTesting)
            {
                // x values are consecutive integers starting at the negated GetMaxIndex result, so
                // each value is an offset from the busiest bin; Skip and Take apply the same trim
                // as the y data.
                xBins = Enumerable.Range(-histData.GetMaxIndex(), histBins.Count() + 1).Select(x => (double)x).Skip(nLeadingZeros).Take(numPoints + 1);
            }
            else
            {
                // N+1 data
                xBins = GetXBins(histBins, nLeadingZeros, numPoints);
            }

            // Replacing by name keeps only one plot per name across repeated processing.
            multiXyResultData.RemoveAll(x => x.Name == name);

            multiXyResultData.Add(new XyAnalysisData(name, settings.GroundedInputTesting ? "LSBs from N (N = bin with Max hits)" : "Codes", "Hits", xBins, trimmedData, Enumerable.Empty<IXyNote>(), numPoints));
        }

        private int GetHistogramCapturesRequired()
        {
            return settings.NumberOfCaptures;
        }
    }
}

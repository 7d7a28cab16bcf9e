/*
 * Computes integral nonlinearity (INL) per channel from histograms that are summed over several
 * captures before analysis. ProcessMultiple records each sample's metadata and passes the sample
 * to the inherited ProcessData, which chops and bins it through GetHistogram and then calls
 * GenerateAnalysis. GenerateAnalysis adds the histogram to that channel's running sum and asks
 * AccumulationManager how many captures remain. When the sum is complete it runs
 * LinearityAnalysisCalculator and publishes a series and its parameters; until then it publishes a
 * placeholder. Reset, or a change in AveragingIterations, clears the sums.
 */
using DortaTor.Csa.Analysis;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Extensions;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    /// <summary>
    /// Results are kept per channel in resultData and resultsDictionary, not in the base's single
    /// result, so one instance can serve several channels in one ProcessMultiple pass.
    /// </summary>
    public class INLAccumulatingAnalyzer :
        INLAnalyzer,
        ILinearAccumulatingAnalyzer
    {
        private readonly AccumulationManager accumulationManager;
        private ILinearAnalysisSettings settings;
        /// <summary>
        /// Set only by ProcessMultiple and read by GetHistogram and AddParameterToCollection, so
        /// samples have to arrive through ProcessMultiple.
        /// </summary>
        private IDataMetaInformation activeMetadata;
        private ISampleData activeSampleData;
        /// <summary>
        /// Keyed by metaData.SourceId, so each channel sums its own histogram across captures;
        /// Reset clears this map.
        /// </summary>
        private readonly Dictionary<int, int[]> histogramData = new Dictionary<int, int[]>();
        /// <summary>
        /// Keyed by SourcePath and holding ids without the index prefix; it is rebuilt on every
        /// ProcessMultiple call.
        /// </summary>
        private Dictionary<string, IDeviceParameterCollection> resultsDictionary = new Dictionary<string, IDeviceParameterCollection>();
        /// <summary>
        /// Starts at 0, so the first ProcessMultiple call with a nonzero AveragingIterations also
        /// triggers Reset.
        /// </summary>
        private int previousNumberOfCaptures;
        private List<string> paths = new List<string>();
        /// <summary>
        /// Holds the number of zero-count buckets in the finished histogram, which AssignMaxAndMin
        /// reads later.
        /// </summary>
        private int missedCodes;
        private List<XyAnalysisData> resultData = new List<XyAnalysisData>();

        public INLAccumulatingAnalyzer(ILinearAnalysisSettings settings)
            : base(settings)
        {
            accumulationManager = new AccumulationManager();
            this.settings = settings;
            LinearityAnalysisCalculator = new LinearityAnalysisCalculator(this.settings);
            yLabel = "INL";
        }

        /// <summary>
        /// The manager counts against the current AveragingIterations. GenerateAnalysis reads this
        /// value before it notifies the manager about the capture in hand.
        /// </summary>
        public int RemainingAccumulatedCaptures => accumulationManager.GetRemainingAccumulatedCaptures(settings.AveragingIterations);

        public int? Capacity => null;

        public Dictionary<string, IDeviceParameterCollection> ResultsDictionary => resultsDictionary;

        protected LinearityAnalysisCalculator LinearityAnalysisCalculator
        {
            get; set;
        }

        public IEnumerable<object> GetMultiAnalyzedData() => resultData;

        public IEnumerable<string> GetMultiAnalyzedPaths() => paths;
        public IEnumerable<object> GetNextMultiAnalyzedData() => GetMultiAnalyzedData();
        public void ProcessMultiple(IEnumerable<object> data)
        {
            // OfType drops items that are not ISampleData, with no error.
            ProcessMultiple(data.OfType<ISampleData>());
        }
        public void ProcessMultiple(IEnumerable<ISampleData> data)
        {
            // A changed iteration count discards every partial sum, so accumulation starts again
            // from the next capture.
            if (previousNumberOfCaptures != settings.AveragingIterations)
            {
                // Number of captures changed, perform a reset!
                Reset();
                previousNumberOfCaptures = settings.AveragingIterations;
            }

            paths.Clear();
            resultsDictionary.Clear();

            ResetResults();
            foreach (var sample in data)
            {
                // activeMetadata, paths and activeSampleData are updated only for samples that
                // carry history.
                if (sample.DataHistory?.Any() == true)
                {
                    activeMetadata = sample.DataHistory.First();
                    paths.Add(activeMetadata.SourcePath);
                    activeSampleData = sample;
                }

                ProcessData(sample);
            }
        }

        /// <summary>
        /// previousNumberOfCaptures is left unchanged, so a later ProcessMultiple call with the
        /// same iteration count does not reset again.
        /// </summary>
        public void Reset()
        {
            accumulationManager.Reset();
            histogramData.Clear();
            resultData.Clear();
            resultsDictionary.Clear();
            paths.Clear();
        }

        /// <summary>
        /// Buckets span the format's full code range instead of each capture's own minimum and
        /// maximum. Every capture of a channel therefore bins code for code, which GenerateAnalysis
        /// depends on when it adds histograms element by element.
        /// </summary>
        protected override IEnumerable<int> GetHistogram(IEnumerable<double> source, int totalBuckets)
        {
            return SignalProcessing.Histogram(source, totalBuckets, GetMinCode(activeMetadata.Format, activeMetadata.Resolution), GetMaxCode(activeMetadata.Format, activeMetadata.Resolution), out _).Select(h => (int)h);
        }

        /// <summary>
        /// For resolution 16 this gives 32767 for the signed formats and 65535 for straight binary.
        /// GrayCode throws here, but ProcessData rejects it before this point.
        /// </summary>
        private static double GetMaxCode(BinaryNumberFormat format, int resolution)
        {
            switch (format)
            {
                case BinaryNumberFormat.TwosComplement:
                case BinaryNumberFormat.SignMagnitude:
                case BinaryNumberFormat.OnesComplement:
                case BinaryNumberFormat.OffsetBinary:
                    return Math.Pow(2, (resolution - 1)) - 1;

                case BinaryNumberFormat.StraightBinary:
                    return Math.Pow(2, resolution) - 1;
                default:
                    throw new FormatException("Unsupported number format, max code could not be obtained!");
            }
        }

        /// <summary>
        /// For resolution 16 this gives -32768 for offset binary and two's complement, -32767 for
        /// sign-magnitude and ones' complement (which have two zeros), and 0 for straight binary.
        /// </summary>
        private static double GetMinCode(BinaryNumberFormat format, int resolution)
        {
            switch (format)
            {
                case BinaryNumberFormat.OffsetBinary:
                case BinaryNumberFormat.TwosComplement:
                    return Math.Pow(2, (resolution - 1)) * -1;

                case BinaryNumberFormat.SignMagnitude:
                case BinaryNumberFormat.OnesComplement:
                    return Math.Pow(2, (resolution - 1)) * -1 + 1;
                case BinaryNumberFormat.StraightBinary:
                    return 0;
                default:
                    throw new FormatException("Unsupported number format, min code could not be obtained!");
            }
        }

        /// <summary>
        /// The first capture of a SourceId stores its histogram and later captures are summed into
        /// it, so after three captures each bucket holds the total of three counts.
        /// </summary>
        protected override void GenerateAnalysis(IDataMetaInformation metaData, IEnumerable<double> codes, IEnumerable<int> histCountData)
        {
            // Do accumulation
            if (!histogramData.TryGetValue(metaData.SourceId, out int[] accumulatedData))
            {
                accumulatedData = histogramData[metaData.SourceId] = histCountData.ToArray();
            }
            else
            {
                AddHistogramDataToList(ref accumulatedData, histCountData.ToArray());
                histogramData[metaData.SourceId] = accumulatedData;
            }

            // This runs before NotifyDataAdded below, so the capture in hand is not counted yet. A
            // value of 1 means this capture is the last one needed, and the summed histogram is
            // analyzed.
            if (RemainingAccumulatedCaptures <= 1)
            {
                if (Settings is ILinearClippingSettings clippingSettings && clippingSettings.TrimLeadingAndTrailingZeros)
                {
                    // For example, [0,0,3,5,0] trims to [3,5] with leadingZeorCount 2 and
                    // lastNonZeroIndex 3. The codes become 2 and 3, the bucket indices of the
                    // values that were kept.
                    accumulatedData = TrimLeadingAndTrailingZeros(accumulatedData, out int leadingZeorCount, out int lastNonZeroIndex);
                    codes = Enumerable.Range(leadingZeorCount, (lastNonZeroIndex - leadingZeorCount) + 1).Select(c => (double)c).ToArray();
                }

                // The count is taken after any trimming, so empty buckets outside the occupied
                // range count as missed only when trimming is off.
                missedCodes = accumulatedData.Where(h => h == 0).Count();

                // YScale converts the results to ppm when the unit is ppm. The overridable
                // GetLinearAnalysisResult chooses which calculator result is plotted.
                LinearityAnalysisCalculator.CalculateValues(accumulatedData, YScale);
                GenerateXyData(metaData.SourcePath.Split('.').Last(), codes, GetLinearAnalysisResult());
            }
            else
            {
                // Until enough captures have been summed, the channel gets a one-point (0,0)
                // series under its own name.
                AddDummyData(metaData.SourcePath.Split('.').Last());
            }

            // The capture is registered after the check above, so RemainingAccumulatedCaptures
            // falls only for the next capture.
            accumulationManager.NotifyDataAdded(metaData.SourceId, metaData.UniqueId, settings.AveragingIterations);
        }

        protected override void AddParameterToCollection(string name, string id, double data, IValidator<double> validator, int index)
        {
            // An index of -1 skips the per-path store. Any other index is prefixed to the id for
            // the base collection, and the parameter is also stored under SourcePath with the
            // plain id. For example, index 2 and id inlaccumulatinganalyzerminimum give
            // 2-inlaccumulatinganalyzerminimum.
            if (index != -1)
            {
                base.AddParameterToCollection(name, index.ToString() + "-" + id, data, validator, index);
                if (!resultsDictionary.ContainsKey(activeMetadata.SourcePath))
                {
                    resultsDictionary.Add(activeMetadata.SourcePath, new DeviceParameterCollection());
                }
                (resultsDictionary[activeMetadata.SourcePath] as DeviceParameterCollection).Add(new AnalysisResultParameter<double>(name, id, data, validator, index));
            }
            else
            {
                base.AddParameterToCollection(name, id, data, validator, index);
            }
        }

        protected override void GenerateXyData(string name, IEnumerable<double> codes, IEnumerable<double> resultsData)
        {
            // Any earlier series with the same name is replaced, leaving one series per channel
            // across repeated captures.
            resultData.RemoveAll(x => x.Name == name);
            resultData.Add(new XyAnalysisData(name, "Codes", string.Format("{0} ({1})", yLabel, YUnits), codes, resultsData));
            AssignMaxAndMin(ref resultsData);
        }

        protected override void AssignMaxAndMin(ref IEnumerable<double> results)
        {
            base.AssignMaxAndMin(ref results);
            // This runs after the base has reset the parameters and added minimum, maximum and
            // average, so MissedCodes joins that same set.
            AddParameterToCollection("MissedCodes", (this.GetType().Name + "missedcodes").ToLower(), missedCodes, new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.None), activeMetadata.SourceId);
        }

        protected virtual IEnumerable<double> GetLinearAnalysisResult()
        {
            return LinearityAnalysisCalculator.INLResult;
        }

        /// <summary>
        /// Adds a new piece of histogram data to the existing data
        /// </summary>
        /// <param name="target"></param>
        /// <param name="histToAdd"></param>
        private void AddHistogramDataToList(ref int[] target, int[] histToAdd)
        {
            // Values are added by index over the length of target, so histToAdd must be at least
            // that long. Histograms from the same format and resolution match in length because
            // GetHistogram bins by those two values.
            target = target.Select((x, index) => x + histToAdd[index]).ToArray();
        }

        private void AddDummyData(string name)
        {
            var dummyData = new List<double> { 0 };
            resultData.RemoveAll(d => d.Name.EqualsOrdinal(name));
            resultData.Add(new XyAnalysisData(name, "Codes", string.Format("{0} ({1})", yLabel, YUnits), dummyData, dummyData));
        }

        private int[] TrimLeadingAndTrailingZeros(int[] input, out int leadingZerosCount, out int lastNonZeroIndex)
        {
            var inputList = new List<int>(input);
            // The first nonzero index also equals the number of leading zeros.
            leadingZerosCount = inputList.FindIndex(h => h != 0);
            lastNonZeroIndex = inputList.FindLastIndex(h => h != 0);
            return inputList.Skip(leadingZerosCount).Take(lastNonZeroIndex - leadingZerosCount + 1).ToArray();
        }
    }
}

/*
 * Computes integral nonlinearity for one channel's capture from a code-density histogram.
 * ProcessData converts offset binary on a clone and rejects Gray code. It then chops the data with
 * ChopDataToBeCoherent, bins it into 2^resolution buckets through GetHistogram and passes the
 * counts to GenerateAnalysis, which runs LinearityAnalysisCalculator and stores the INL curve.
 * AssignMaxAndMin then records the curve's minimum, maximum and average as parameters, along with
 * the axis extent. Binning, analysis and result storage are virtual so derived analyzers can
 * replace them.
 */
using DortaTor.Csa.Analysis;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Extensions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    public class INLAnalyzer :
        AnalyzerBase,
        ILinearAnalysisAnalyzer
    {
        protected string yLabel;
        /// <summary>
        /// Holds the channel of the last processed sample. It stays -1 until ProcessData runs and
        /// is passed as the parameter index.
        /// </summary>
        private int sourceIndex = -1;
        private IXyAnalysisData resultsSampleData;
        private ILinearAnalysisSettings settings;
        private Units yUnits;
        /// <summary>
        /// AssignMaxAndMin replaces this with the rounded-up largest absolute result.
        /// </summary>
        private int maxDistanceFromXAxis = 4;
        private int numberOfCodes;
        private ValidationMessageProvider validation;
        private VirtualRangeValidator<double> validator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.None);

        public INLAnalyzer(ILinearAnalysisSettings settings)
            : base(settings)
        {
            validation = ValidationMessageService.OpenProvider(this.GetType().Name);
            this.settings = settings;
        }

        /// <summary>
        /// Gets the maximum distance from the x-axis for the data.
        /// </summary>
        public int MaxDistanceFromXAxis => maxDistanceFromXAxis;

        public int NumberOfCodes => numberOfCodes;

        public Units YUnits => yUnits;

        /// <summary>
        /// In ppm, one LSB is 1e6 divided by the number of codes. For example, 16-bit data gives
        /// 65536 codes and a scale of about 15.26. In LSB the scale is 1.
        /// </summary>
        public double YScale
        {
            get
            {
                if (yUnits == Units.ppm)
                {
                    return 1e6 / numberOfCodes;
                }

                return 1;
            }
        }
        IXyAnalysisData ISampleAnalyzer<IXyAnalysisData>.GetAnalyzedData()
        {
            return resultsSampleData;
        }

        public double[] GetAnalyzedData() => resultsSampleData.YData.ToArray();

        public override void ProcessData(ISampleData data)
        {
            validation.ClearErrors();
            data.AssertNotNull(nameof(data));
            IDataMetaInformation metadata = data.DataHistory.First();

            var format = metadata.Format;
            sourceIndex = metadata.SourceId;
            yUnits = metadata.Unit == Units.ppm ? Units.ppm : Units.LSB;
            // The conversion is applied to the clone, which the later steps use, and not to the
            // reference that was passed in.
            if (format == BinaryNumberFormat.OffsetBinary)
            {
                data = (ISampleData)data.Clone();
                metadata.ApplyOffsetBinaryConversion(data);
            }
            else if (format == BinaryNumberFormat.GrayCode)
            {
                throw new FormatException("GrayCode is not supported, convert the data first!");
            }

            var chopped = new ChopDataToBeCoherent(data);

            IEnumerable<double> choppedData = chopped.GenerateChoppedData(2);
            // When chopping yields nothing, an error is recorded and the sample indices 0 to
            // Count-1 are binned instead, so the analysis still produces output.
            if (!choppedData.Any())
            {
                string errorMessage = string.Format("Invalid data supplied. No zero crossings detected, Please capture valid data for channel with index: {0}", sourceIndex);
                validation.AddError(this, "Capture Data", ValidationMessageCode.Error, errorMessage);
                choppedData = Enumerable.Range(0, data.Count).Select(c => (double)c).ToArray();
            }

            // There is one bucket per code; for example, resolution 12 gives 4096.
            numberOfCodes = (int)(Math.Pow(2, metadata.Resolution));

            IEnumerable<int> histCountData = GetHistogram(choppedData, numberOfCodes);

            IEnumerable<double> codes = Enumerable.Range(0, numberOfCodes).Select(i => (double)i);

            GenerateAnalysis(metadata, codes, histCountData);
        }

        /// <summary>
        /// Builds equal-width buckets from the data's own minimum to maximum. For example, values 0
        /// to 10 with 5 buckets give width 2, and 10 maps to index 5, which is folded into bucket
        /// 4. Constant data gives width 0, so every item lands in bucket 0. An empty source makes
        /// Min throw.
        /// </summary>
        internal static IEnumerable<int> MatLabHistCounts(IEnumerable<double> source, int totalBuckets)
        {
            double min = source.Min();
            double max = source.Max();
            int[] histogram = new int[totalBuckets];
            double bucketWidth = (max - min) / totalBuckets;
            foreach (var item in source)
            {
                int index = 0;
                if (bucketWidth > 0)
                {
                    index = (int)((item - min) / bucketWidth);

                    // MaxValue would get its own bucket: extend the bucket of the max value instead.
                    if (index == totalBuckets)
                    {
                        index--;
                    }
                }

                histogram[index]++;
            }

            return histogram;
        }

        protected virtual IEnumerable<int> GetHistogram(IEnumerable<double> source, int totalBuckets)
        {
            return MatLabHistCounts(source, totalBuckets);
        }

        protected virtual void GenerateAnalysis(IDataMetaInformation metaData, IEnumerable<double> codes, IEnumerable<int> histCountData)
        {
            LinearityAnalysisCalculator calculator = new LinearityAnalysisCalculator(histCountData.ToArray(), settings.Truncation, settings.FullCodes);
            // The series name is the last dot-separated part of SourcePath; for example, a.b.ch0
            // gives ch0.
            GenerateXyData(metaData.SourcePath.Split('.').Last(), codes, calculator.INLResult);
        }

        protected virtual void GenerateXyData(string name, IEnumerable<double> codes, IEnumerable<double> resultsData)
        {
            resultsSampleData = new XyAnalysisData(name, "Codes", string.Format("INL ({0})", YUnits), codes, resultsData);
            AssignMaxAndMin(ref resultsData);
        }

        protected override void AddParameterToCollection(string name, string id, double data, IValidator<double> validator, int index)
        {
            base.AddParameterToCollection(name, id, data, validator, index);
        }

        /// <summary>
        /// Takes whichever of the maximum and minimum has the larger absolute value and rounds it
        /// up. For example, max 0.3 and min -1.2 give -0.9 for the difference, so 1.2 is used and
        /// becomes 2. ResetResults runs first, so each call replaces the earlier parameters. Ids
        /// are the lowercased runtime type name plus a suffix; INLAccumulatingAnalyzer drops the
        /// lsb suffix.
        /// </summary>
        protected virtual void AssignMaxAndMin(ref IEnumerable<double> results)
        {
            double min = results.Min();
            double max = results.Max();
            maxDistanceFromXAxis = (int)Math.Ceiling(Math.Abs(max) - Math.Abs(min) > 0 ? Math.Abs(max) : Math.Abs(min));
            ResetResults();
            var name = this.GetType().Name;
            if (this is INLAccumulatingAnalyzer)
            {
                AddParameterToCollection("Minimum", (name + "minimum").ToLower(), results.Min(), validator, sourceIndex);
                AddParameterToCollection("Maximum", (name + "maximum").ToLower(), results.Max(), validator, sourceIndex);
                AddParameterToCollection("Average", (name + "average").ToLower(), results.Average(), validator, sourceIndex);
            }
            else
            {
                AddParameterToCollection("Minimum", (name + "minimumlsb").ToLower(), results.Min(), validator, sourceIndex);
                AddParameterToCollection("Maximum", (name + "maximumlsb").ToLower(), results.Max(), validator, sourceIndex);
                AddParameterToCollection("Average", (name + "averagelsb").ToLower(), results.Average(), validator, sourceIndex);
            }
        }

        protected override object DoGetAnalyzedData() => GetAnalyzedData();
    }
}

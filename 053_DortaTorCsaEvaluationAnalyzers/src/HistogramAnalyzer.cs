/*
 * Builds a code histogram from one channel's samples and publishes it twice: as a raw bin array
 * and as trimmed X/Y plot data, along with scalar statistics. ProcessData drives the whole run. It
 * converts offset-binary input on a clone, then reduces the codes to the histogram resolution
 * through GetCodes. Next it bins them between the format limits from GetMinCode and GetMaxCode,
 * hands the bins to GenerateXyData, and adds hit counts, min, max, range, average, RMS, transition
 * noise and sample frequency to the results. GetCodes and GetXBins read resolution,
 * histogramResolution and increment, so ProcessData must set those fields first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Analysis.Enumerations;
using DortaTor.Csa.Analysis;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Extensions;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    public class HistogramAnalyzer : AnalyzerBase, IHistogramAnalyzer
    {
        /// <summary>
        /// Gathers the UniqueId of every public field of StandardResults by reflection. The Select
        /// is deferred, so the query runs again each time the access-control filter enumerates it.
        /// </summary>
        private static readonly IEnumerable<string> StandardParameterUniqueIds = typeof(StandardResults)
            .GetFields()
            .Select(fi => ((StandardResults)fi.GetValue(null)).UniqueId);

        private readonly HistogramSettings settings;
        /// <summary>
        /// Hit count per bin from the last ProcessData, shrunk to the bin count the histogram
        /// routine reports; null after ResetResults.
        /// </summary>
        private double[] histData;
        /// <summary>
        /// Code value at the start of each bin, computed lazily from the minimum code and increment
        /// of the last run.
        /// </summary>
        private IEnumerable<double> histBins;
        /// <summary>
        /// Stays -1 until the first ProcessData; every parameter added through
        /// AddParameterToCollection is tagged with it.
        /// </summary>
        private int sourceIndex = -1;
        private IXyAnalysisData xyResultData;

        /// <summary>
        /// Bit resolution taken from the data's metadata.
        /// </summary>
        private int resolution;
        /// <summary>
        /// Bit count the histogram is built at; lower than resolution only under grounded-input
        /// testing.
        /// </summary>
        private int histogramResolution;
        /// <summary>
        /// Bin width from the last histogram call; GetXBins adds it to the last bin start to close
        /// the plot.
        /// </summary>
        private double increment;

        /// <summary>
        /// Each validator spans the whole double range with an epsilon step. They differ only in
        /// prefix and unit, such as mega-hertz for the sample frequency and volts for RMS and
        /// transition noise.
        /// </summary>
        private static VirtualRangeValidator<double> minValidator =
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.None);
        private static VirtualRangeValidator<double> maxValidator =
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.None);
        private static VirtualRangeValidator<double> rangeValidator =
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.None);
        private static VirtualRangeValidator<double> avgValidator =
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.None);
        private static VirtualRangeValidator<double> freqValidator =
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue,  double.Epsilon, Prefixes.Mega, Units.Hz);
        private static VirtualRangeValidator<double> transNoiseValidator =
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.Volts);
        private static VirtualRangeValidator<double> rmsValidator =
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.Volts);
        private static VirtualRangeValidator<double> numOfHitsValidator =
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.None);
        private static VirtualRangeValidator<double> numOfZerosValidator =
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.None);

        private static VirtualRangeValidator<double> avgHitsPerBinValidator =
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.None);

        public HistogramAnalyzer(HistogramSettings settings)
                : base(settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Returns the trimmed plot data; null before the first run or after a reset.
        /// </summary>
        IXyAnalysisData ISampleAnalyzer<IXyAnalysisData>.GetAnalyzedData()
        {
            return xyResultData;
        }

        /// <summary>
        /// Returns histogram data.
        /// </summary>
        /// <returns>The histogram analysis of the last data processed.  This may be null if no data has been analyzed;</returns>
        public double[] GetAnalyzedData()
        {
            return histData;
        }

        public override void ProcessData(ISampleData data)
        {
            data.AssertNotNull(nameof(data));
            // Format, resolution, source and scale all come from the first entry of the data's
            // history.
            var dataMetaInformation = new DataMetaInformation(data.DataHistory.First());
            if (dataMetaInformation.Format == BinaryNumberFormat.OffsetBinary)
            {
                // The offset-binary conversion is applied to the object returned by Clone, not to
                // the object that was passed in.
                data = (ISampleData)data.Clone();
                dataMetaInformation.ApplyOffsetBinaryConversion(data);
            }
            else if (dataMetaInformation.Format == BinaryNumberFormat.GrayCode)
            {
                // Throws before any result is reset, so the results of the previous run remain.
                throw new FormatException("GrayCode is not supported, convert the data first!");
            }

            sourceIndex = dataMetaInformation.SourceId;
            ResetResults(sourceIndex);

            var sampleFreq = data.SampleFrequencyHz;
            resolution = dataMetaInformation.Resolution;
            // Under grounded-input testing the histogram uses GroundedInputBits. For example,
            // 16-bit data with 12 grounded bits gives histogramResolution 12, and GetCodes divides
            // every code by 2^(16-12) = 16.
            histogramResolution = settings.GroundedInputTesting ? settings.GroundedInputBits : resolution;

            // The same code sequence feeds the statistics, the RMS, the transition noise and the
            // binning, so it must be obtained after both resolution fields are set.
            var codes = GetCodes(data);
            double min, max, avg;
            MathFunctions.MinMaxAvg(codes, out min, out max, out avg);
            double range = max - min;
            double rms = MathFunctions.CalculateRMS(codes);
            double transNoise = SignalProcessing.CalcTransitionNoise(codes, avg);

            int maxBins = settings.MaxBins;
            // A negative MaxBins means one bin per possible code, e.g. 2^12 = 4096 bins for 12-bit
            // data. This uses the full resolution, not histogramResolution.
            if(maxBins < 0)
            {
                maxBins = (int)Math.Pow(2, resolution);
            }

            histData = ArrayExtensions.AllocateLargeArray<double>(maxBins);

            // This local increment hides the field and is copied into this.increment after each
            // Histogram call, so GetXBins sees the width of the last run.
            double minCode, maxCode, increment;

            // Floating-point samples are binned over the two's complement code span multiplied by
            // DisplayScale. For example, 8 bits give -128..127, and a scale of 0.5 turns that into
            // -64..63.5.
            if(dataMetaInformation.Format == BinaryNumberFormat.FloatingPoint)
            {
                maxCode = GetMaxCode(BinaryNumberFormat.TwosComplement, histogramResolution);
                minCode = GetMinCode(BinaryNumberFormat.TwosComplement, histogramResolution);
                double scale = dataMetaInformation.DisplayScale;
                int bins = SignalProcessing.Histogram(codes, histData, minCode * scale, maxCode * scale,true, out increment);
                this.increment = increment;
                // The histogram routine can report fewer bins than were allocated. Shrinking the
                // array keeps trimming and bin positions in step with the real bin count.
                if(bins != histData.Length)
                    ArrayExtensions.ResizeLarge(ref histData, bins);
                // Bin positions use the same scaled limits as the binning.
                histBins = Enumerable.Range(0, histData.Length).Select(i => minCode * scale + i * increment);
            }
            else
            {
                // For integer formats the limits follow the format. Straight binary at 10 bits
                // spans 0..1023; offset binary uses the same signed limits as two's complement,
                // which matches its converted values.
                maxCode = GetMaxCode(dataMetaInformation.Format, histogramResolution);
                minCode = GetMinCode(dataMetaInformation.Format, histogramResolution);
                int bins = SignalProcessing.Histogram(codes, histData, minCode, maxCode, false, out increment);
                this.increment = increment;
                if(bins != histData.Length)
                    ArrayExtensions.ResizeLarge(ref histData, bins);
                // Bin i starts at minCode + i * increment; with minCode -2048 and increment 1, bin
                // 0 is at -2048 and bin 1 at -2047.
                histBins = Enumerable.Range(0, histData.Length).Select(i => minCode + i * increment);
            }

            // The plot is named after the last dot-separated segment of SourcePath, e.g.
            // "Board.Adc.Ch0" becomes "Ch0".
            GenerateXyData(dataMetaInformation.SourcePath.Split('.').Last(), histData, histBins);

            var histStats = new HistogramAnalysis();
            // Hit statistics are taken from the full, untrimmed histogram, not from the trimmed
            // plot data.
            histStats.Analyze(histData);

            AddParameterToCollection(StandardResults.NumHits, histStats.GetResult(StandardCalculations.NUMOFHITS), numOfHitsValidator);
            AddParameterToCollection(StandardResults.NumZeros, histStats.GetResult(StandardCalculations.NUMOFZEROS), numOfZerosValidator);
            AddParameterToCollection(StandardResults.AvgHitsPerBin, histStats.GetResult(StandardCalculations.AVGHITSPERBIN), avgHitsPerBinValidator);

            AddParameterToCollection(StandardResults.Min, min, minValidator);
            AddParameterToCollection(StandardResults.Max, max, maxValidator);
            AddParameterToCollection(StandardResults.Range, range, rangeValidator);
            AddParameterToCollection(StandardResults.Average, avg, avgValidator);
            AddParameterToCollection(StandardResults.RMS, rms, rmsValidator);
            
            AddParameterToCollection(StandardResults.TransNoise, transNoise, transNoiseValidator);

            this.AddDateTime();
            // Converts hertz to megahertz to match the Mega prefix of freqValidator, e.g. 250e6 Hz
            // is stored as 250.
            AddParameterToCollection(StandardResults.SampleFreq, (double)sampleFreq / 1e6, freqValidator);

            const string pf = "virtual-parameter-";
            // Access control covers the parameters whose UniqueId starts with the prefix and this
            // source index, or whose prefixed id is one of the StandardResults ids.
            this.InitAccessControl(
                 ResultsCollection
                .Where(p => p.UniqueId.StartsWithOrdinal(pf + "-" + sourceIndex.ToString()) || StandardParameterUniqueIds.Contains(pf + p.UniqueId)));

            // Raised only after the histogram, plot data and every parameter are in place.
            this.OnDataProcessChange();
        }

        /// <summary>
        /// Calculates the number of trailing bins that are zero in a histogram
        /// </summary>
        /// <param name="histData">Histogram data from analysis</param>
        /// <returns>the number of trailing bins that are zero in a histogram</returns>
        protected static int CountTrailingZeros(double[] histData)
        {
            histData.AssertNotNull(nameof(histData));
            int count = 0;
            // Walks back from the end and stops at the first non-zero bin. An all-zero array
            // returns its length, and an empty one returns 0.
            for (int i = histData.Length - 1; i >= 0; i--)
            {
                if (histData[i] != 0)
                    break;
                count++;
            }

            return count;
        }

        /// <summary>
        /// Gets the code values form the data object
        /// </summary>
        /// <param name="data">The data object</param>
        /// <returns>IEnumerable of doubles</returns>
        protected virtual IEnumerable<double> GetCodes(ISampleData data)
        {
            data.AssertNotNull(nameof(data));
            IEnumerable<double> codes;
            if (data.IsComplex)
                codes = (data as IComplexSampleData).ComplexSamples;
            else
                codes = data.YData;
            
            // The factor is 2^(resolution - histogramResolution); it is 1 without grounded
            // testing, and then the codes pass through unchanged. If histogramResolution exceeds
            // resolution, e.g. 14 against 12, the factor is 0.25, so each code is multiplied by 4.
            var resLimit = Math.Pow(2, resolution - histogramResolution);
            if (resLimit != 1.0)
                codes = resLimit != 1.0 ? codes.Select(c => c / resLimit) : codes;

            return codes;
        }

        protected override object DoGetAnalyzedData()
        {
            // The untyped accessor of the base class gets the raw bin array, not the plot data.
            return GetAnalyzedData();
        }

        /// <summary>
        /// Adds a histogram result to the parameters.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="data">The data.</param>
        /// <param name="validator">The validator.</param>
        protected void AddParameterToCollection(StandardResults result, double data, VirtualRangeValidator<double> validator)
        {
            // Uses the current sourceIndex, so it gives meaningful ids only after ProcessData has
            // set that index.
            this.AddParameterToCollection(result.Name, result.UniqueId, data, validator, sourceIndex);
        }

        protected virtual void GenerateXyData(string name, double[] histData, IEnumerable<double> histBins)
        {
            name.AssertNotNullOrEmpty(nameof(name));
            histData.AssertNotNull(nameof(histData));
            histBins.AssertNotNull(nameof(histBins));
            // Empty bins at both ends are cut from the plot. For [0,0,3,5,0] this gives 2 leading,
            // 1 trailing and 2 remaining.
            var leadingZeros = histData.TakeWhile(v => v == 0.0).Count();
            var trailingZeros = CountTrailingZeros(histData);
            var remaining = histData.Length - (leadingZeros + trailingZeros);
            
            // An all-zero histogram counts its zeros twice, e.g. length 4 gives 4 - (4 + 4) = -4,
            // so the whole array is kept instead.
            if (remaining <= 0)
            {
                leadingZeros = 0;
                remaining = histData.Length;
            }

            // A closing 0 gives y one point more than remaining, matching the extra edge from
            // GetXBins. [3,5] becomes y [3,5,0] with x [b2, b3, b3 + increment].
            var yData = histData.Skip(leadingZeros).Take(remaining).Append(0);
            var xData = GetXBins(histBins, leadingZeros, remaining);

            this.xyResultData = new XyAnalysisData(name, "Codes", "Hits", xData, yData, Enumerable.Empty<IXyNote>(), remaining);
        }

        protected IEnumerable<double> GetXBins(IEnumerable<double> histBins, int leadingZeros, int remaining)
        {
            // If no bin is taken, last stays 0 and only the single edge at increment is produced.
            double last = 0;
            foreach(double res in histBins.Skip(leadingZeros).Take(remaining))
            {
                last = res;
                yield return res;
            }
            // Closes the last bin at its start plus the bin width, so x and y stay the same
            // length.
            yield return last + increment;
        }

        protected override void ResetResults()
        {
            // Only the histogram and plot data are cleared; histBins, increment and sourceIndex
            // keep their last values.
            base.ResetResults();
            histData = null;
            xyResultData = null;
        }

        /// <summary>
        /// Gets the max code for the specified fomat.
        /// </summary>
        /// <param name="format">The data format.</param>
        /// <param name="resolution">The resolution in bits.</param>
        /// <returns>The max code value</returns>
        /// <exception cref="System.FormatException">Unsupported number format, max code could not be obtained!</exception>
        private static double GetMaxCode(BinaryNumberFormat format, int resolution)
        {
            double code;
            switch (format)
            {
                case BinaryNumberFormat.TwosComplement:
                case BinaryNumberFormat.SignMagnitude:
                case BinaryNumberFormat.OffsetBinary:
                case BinaryNumberFormat.OnesComplement:
                    // The signed formats top out at 2^(n-1) - 1, e.g. 2047 for 12 bits; straight
                    // binary reaches 2^n - 1, e.g. 4095.
                    code = Math.Pow(2, resolution - 1) - 1;
                    break;
                case BinaryNumberFormat.StraightBinary:
                    code = Math.Pow(2, resolution) - 1;
                    break;
                default:
                    // Any other format, such as GrayCode or FloatingPoint, throws. The
                    // floating-point path in ProcessData passes TwosComplement, so it never
                    // reaches this branch.
                    throw new FormatException("Unsupported number format, max code could not be obtained!");
            }
            return code;
        }

        /// <summary>
        /// Gets the Min code for the specified fomat.
        /// </summary>
        /// <param name="format">The data format.</param>
        /// <param name="resolution">The resolution in bits.</param>
        /// <returns>The min code value</returns>
        /// <exception cref="System.FormatException">Unsupported number format, min code could not be obtained!</exception>
        private static double GetMinCode(BinaryNumberFormat format, int resolution)
        {
            double code;
            switch (format)
            {
                case BinaryNumberFormat.TwosComplement:
                case BinaryNumberFormat.OffsetBinary:
                    // Two's complement and offset binary reach -2^(n-1), e.g. -2048 for 12 bits.
                    code = Math.Pow(2, resolution - 1) * -1;
                    break;
                case BinaryNumberFormat.SignMagnitude:
                case BinaryNumberFormat.OnesComplement:
                    // Sign-magnitude and ones' complement have a negative zero, so their lowest
                    // code is one higher, e.g. -2047 for 12 bits.
                    code = (Math.Pow(2, resolution - 1) - 1) * -1;
                    break;
                case BinaryNumberFormat.StraightBinary:
                    code = 0;
                    break;
                default:
                    throw new FormatException("Unsupported number format, min code could not be obtained!");
            }
            return code;
        }
    }
}

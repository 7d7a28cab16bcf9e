/*
 * Computes summary statistics for one sample record and publishes them as named result parameters,
 * while keeping a converted copy of the samples for GetAnalyzedData. ProcessData first clears
 * earlier results and clones the input. It converts offset-binary codes on the clone and computes
 * min, max, range, average, RMS and transition noise, once more for the Q channel when the data is
 * complex. It then optionally rescales the clone with the display slope and offset. Every
 * parameter is tagged with the source id read from the first history entry, and the change
 * notification is raised only after the results, sample rate, sample count and access control are
 * in place.
 */
namespace DortaTor.Csa.Evaluation.Analyzers
{
    using System.Diagnostics.CodeAnalysis;
    using System;
    using System.Linq;
    using DortaTor.Csa.Analysis;
    using DortaTor.Csa.Numerics;
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.Validation;
    using DortaTor.Csa.Evaluation.Analyzers.Settings;    
    using DortaTor.Csa.Evaluation.Data;
    using DortaTor.Csa.Evaluation.Data.Analysis;
    using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
    using DortaTor.Csa.Evaluation.Data.Enumerations;
    using DortaTor.Csa.Evaluation.Data.Extensions;
    using DortaTor.Csa.Evaluation.Data.Interfaces;

    /// <summary>
    /// Analyzes waveform data.
    /// </summary>
    public class WaveformAnalyzer : AnalyzerBase, IWaveformAnalyzer
    {
        private static readonly string ISamplesSuffix = "-I";
        /// <summary>
        /// Each validator is built with the full double range. FreqValidator also carries the Mega
        /// prefix and Hz unit, matching the MHz value produced in AddSamples.
        /// </summary>
        private static readonly VirtualRangeValidator<double> MinValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);
        private static readonly VirtualRangeValidator<double> MaxValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);
        private static readonly VirtualRangeValidator<double> RangeValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);
        private static readonly VirtualRangeValidator<double> AvgValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);
        private static readonly VirtualRangeValidator<double> RmsValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);
        private static readonly VirtualRangeValidator<double> FreqValidator = new VirtualRangeValidator<double>(
            double.MinValue, double.MaxValue, double.Epsilon, Prefixes.Mega, Units.Hz);
        private static readonly VirtualRangeValidator<double> CountValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);
        private static readonly VirtualRangeValidator<double> TransNoiseValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);

        /// <summary>
        /// Input data reference for selecting initial index for title numbering
        /// </summary>
        private int sourceIndex = -1;
        /// <summary>
        /// Holds the clone built by the last ProcessData call; it is null before the first call.
        /// </summary>
        private ISampleData resultsSampleData;

        [SuppressMessage(
            "Microsoft.Performance",
            "CA1823:AvoidUnusedPrivateFields",
            Justification = "Reviewed, potentially used for dependency injection.")]
        private ISettingsProvider settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformAnalyzer"/> class.
        /// </summary>
        /// <param name="settings">The waveform settings.</param>
        public WaveformAnalyzer(WaveformSettings settings)
            : base(settings)
        {
            // Only stored here; nothing in this class reads it.
            this.settings = settings;
        }

        /// <summary>
        /// Gets the sampled data.
        /// </summary>
        /// <returns>Sample data.</returns>
        public ISampleData GetAnalyzedData()
        {
            // After ProcessData, this is the clone with any offset-binary and display conversion
            // already applied, not the caller's original samples.
            return resultsSampleData;
        }

        /// <summary>
        /// Performs analysis on the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <exception cref="ArgumentNullException"><paramref name="data"/> is null.</exception>
        public override void ProcessData(ISampleData data)
        {
            data.AssertNotNull(nameof(data));

            // Clears the previous run's parameters first, so results from earlier data never mix
            // with these.
            this.ResetResults();

            // First() throws InvalidOperationException when DataHistory is empty; only the first
            // history entry supplies format, scale, offset and source id.
            var info = new DataMetaInformation(data.DataHistory.First());

            this.sourceIndex = info.SourceId;

            // Every later conversion acts on the object returned by Clone, and that object is what
            // GetAnalyzedData returns.
            this.resultsSampleData = (ISampleData)data.Clone();

            // Offset-binary codes are shifted to two's complement on the clone, so min, max,
            // average, RMS and noise below are all computed on two's-complement codes.
            if (info.Format == BinaryNumberFormat.OffsetBinary)
            {
                info.ApplyOffsetBinaryConversion(this.resultsSampleData);
            }

            // Captured now and reported only at the end, in AddSamples.
            decimal sampFreq = this.resultsSampleData.SampleFrequencyHz;
            int sampSize = this.resultsSampleData.SampleCount;

            MathFunctions.MinMaxAvg(this.resultsSampleData.YData, out double min, out double max, out double avg);
            double range = max - min;
            double rmsValue = MathFunctions.CalculateRMS(this.resultsSampleData.YData);
            // Transition noise is measured around the average computed just above from the same
            // samples.
            double transNoise = SignalProcessing.CalcTransitionNoise(this.resultsSampleData.YData, avg);

            // Copied into locals so the converter lambda below captures fixed values.
            double convertSlope = info.DisplayScale;
            double convertOffset = info.DisplayOffset;

            var sourceFormat = info.Format;
            // From here on, info describes the converted output as floating point; sourceFormat
            // keeps the original format for the conversion decision below.
            info.Format = BinaryNumberFormat.FloatingPoint;

            // Returns the input unchanged when slope is 1 and offset is 0; otherwise it applies
            // only the terms that matter. For example, slope 0.5 with offset 1 maps code 10 to 6,
            // and slope 1 with offset 2 maps 10 to 12.
            SampleConverter convert = (convertFrom, convertFromInfo, convertToInfo) =>
            {
                if ((convertOffset == 0) && (convertSlope == 1))
                {
                    return convertFrom;
                }

                return convertSlope == 1 ? convertFrom.Select(code => code + convertOffset) :
                    convertOffset == 0 ? convertFrom.Select(code => convertSlope * code) :
                    convertFrom.Select(code => convertSlope * code + convertOffset);
            };

            // A missing Normalize entry gives null, which fails to parse, and so does any text
            // that is not a boolean; both cases, and a stored True, leave skipConversion true.
            // Only an explicit False enables conversion of floating-point sources.
            if (!bool.TryParse(this.Settings.Settings.Items.GetSetting("Normalize")?.Value, out bool skipConversion))
            {
                skipConversion = true;
            }

            if (this.resultsSampleData.IsComplex)
            {
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.Min, min, MinValidator);
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.Max, max, MaxValidator);
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.Range, range, RangeValidator);
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.Average, avg, AvgValidator);
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.RMS, rmsValue, RmsValidator);
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.TransNoise, transNoise, TransNoiseValidator);

                // The cast requires complex data to implement IComplexSampleData; otherwise
                // InvalidCastException is thrown.
                var complex = (IComplexSampleData)this.resultsSampleData;
                var qSamples = complex.QSamples;

                // Reuses the I-channel locals, which are already recorded, for the Q-channel
                // values.
                MathFunctions.MinMaxAvg(qSamples.YData, out min, out max, out avg);
                range = max - min;
                rmsValue = MathFunctions.CalculateRMS(qSamples.YData);
                transNoise = SignalProcessing.CalcTransitionNoise(qSamples.YData, avg);

                this.AddParameterToCollection(StandardResults.MinQ, min, MinValidator);
                this.AddParameterToCollection(StandardResults.MaxQ, max, MaxValidator);
                this.AddParameterToCollection(StandardResults.RangeQ, range, RangeValidator);
                this.AddParameterToCollection(StandardResults.AverageQ, avg, AvgValidator);
                this.AddParameterToCollection(StandardResults.RMSQ, rmsValue, RmsValidator);
                this.AddParameterToCollection(StandardResults.TransNoiseQ, transNoise, TransNoiseValidator);

                // Save samples on existing container, don't create a new one.
                if ((sourceFormat != BinaryNumberFormat.FloatingPoint) || !skipConversion)
                {
                    complex.ApplyComplexConversion(info, convert);
                }
            }
            else
            {
                this.AddParameterToCollection(StandardResults.Min, min, MinValidator);
                this.AddParameterToCollection(StandardResults.Max, max, MaxValidator);
                this.AddParameterToCollection(StandardResults.Range, range, RangeValidator);
                this.AddParameterToCollection(StandardResults.Average, avg, AvgValidator);
                this.AddParameterToCollection(StandardResults.RMS, rmsValue, RmsValidator);
                this.AddParameterToCollection(StandardResults.TransNoise, transNoise, TransNoiseValidator);

                // Save samples on existing container, don't create a new one.
                if ((sourceFormat != BinaryNumberFormat.FloatingPoint) || !skipConversion)
                {
                    this.resultsSampleData.ApplyConversion(info, convert);
                }
            }

            // Added after the statistics, before the sample rate and sample count.
            this.AddDateTime();
            // The sample rate is reported in MHz; for example, 250,000,000 Hz becomes 250.
            this.AddSamples(sampFreq, sampSize);

            this.InitAccessControl();

            // Raised last, so listeners see the complete result set and converted samples.
            this.OnDataProcessChange();
        }

        /// <inheritdoc/>
        protected override object DoGetAnalyzedData()
        {
            return this.GetAnalyzedData();
        }

        /// <summary>
        /// Adds the parameter to collection.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="data">The data.</param>
        /// <param name="validator">The validator.</param>
        protected void AddParameterToCollection(
            StandardResults result, double data, VirtualRangeValidator<double> validator)
        {
            // Every parameter carries sourceIndex, which ProcessData sets before any parameter is
            // added; before the first call, it is -1.
            this.AddParameterToCollection(result.Name, result.UniqueId, data, validator, this.sourceIndex);
        }

        /// <summary>
        /// Adds the parameter to collection.
        /// </summary>
        /// <param name="nameSuffix">The name suffix.</param>
        /// <param name="result">The result.</param>
        /// <param name="data">The data.</param>
        /// <param name="validator">The validator.</param>
        protected void AddParameterToCollection(
            string nameSuffix, StandardResults result, double data, VirtualRangeValidator<double> validator)
        {
            this.AddParameterToCollection(result.Name + nameSuffix, result.UniqueId, data, validator, this.sourceIndex);
        }

        private void AddSamples(decimal sampFreq, int sampSize)
        {
            this.AddParameterToCollection(
                StandardResults.SampleFreq, (double)sampFreq / 1e6, FreqValidator);
            // The sample count is stored as a double, like every other parameter.
            this.AddParameterToCollection(StandardResults.Samples, sampSize, CountValidator);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Analysis.Fft;
using DortaTor.Csa.Analysis;
using DortaTor.Csa.Analysis.Enumerations;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Extensions;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Analyzers.CommonFFT
{
    /// <summary>
    /// Represents an evaluator for the FFT analysis.
    /// </summary>
    public class InverseFFTAnalyzer : AnalyzerBase, IInverseFFTAnalyzer
    {
        #region Fields

        /// <summary>
        /// Supplies the window choice, coherent chopping, scaled windowing, per-channel attenuation
        /// ranges and fundamental-suppression options.
        /// </summary>
        private readonly InverseFFTSettings settings;
        /// <summary>
        /// Starts as the input clone, may be replaced by chopped data, receives the conversion, and
        /// is the source for all statistics and plot data.
        /// </summary>
        private ISampleData resultsSampleData;
        /// <summary>
        /// Stays -1 until ResultAnnotation copies metaData.SourceId. Both AddParameterToCollection
        /// overloads tag results with it.
        /// </summary>
        private int sourceIndex = -1;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InverseFFTAnalyzer"/> class.
        /// </summary>
        public InverseFFTAnalyzer(InverseFFTSettings settings) : base(settings)
        {
            this.settings = settings;
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// PlotterView distinguishing clone of ResultSampleData.
        /// </summary>
        public XyAnalysisData XyResultData { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns XyResultData through DoGetAnalyzedData, cast to ISampleData.
        /// </summary>
        public ISampleData GetAnalyzedData()
        {
            return (ISampleData)DoGetAnalyzedData();
        }

        /// <param name="data">The source/ hypertrace/ ISample data to evaluate.</param>
        public override void ProcessData(ISampleData data)
        {
            // Checked first because the metadata below comes from the first history entry, and
            // First() would throw on an empty sequence.
            if (data.DataHistory == null || !data.DataHistory.Any())
            {
                throw new ArgumentException("FFTAnalyzer.ProcessData() ISample data does not contain a DataHistory or the DataHistory is empty.");
            }

            // This object is later changed by this method: chopping sets SampleCount and
            // ResultAnnotation sets Format.
            var metaData = new DataMetaInformation(data.DataHistory.First());

            // The conversion below is applied to this clone rather than to `data` itself.
            resultsSampleData = (ISampleData)data.Clone();

            #region Pre-process for coherency.

            // Stays 0 when chopping is off or produces no samples. In that case the full-length
            // clone is kept.
            int numberOfCoheranceBins = 0;

            if (settings.UseChopToCoherent)
            {
                var chopper = new ChopDataToBeCoherent(resultsSampleData);

                var choppedOutData = chopper.GenerateChoppedData(0, out numberOfCoheranceBins);

                // Chopped data replaces the clone only when it is non-empty. The metadata sample
                // count is updated to match first.
                if (choppedOutData.Any())
                {
                    metaData.SampleCount = numberOfCoheranceBins;
                    resultsSampleData = new SampleData(metaData, choppedOutData, numberOfCoheranceBins, data.SampleFrequencyHz);
                }
            }

            #endregion Pre-process for coherency.

            #region Convert data from sample to V

            // The converter reads IsComplex, SampleFrequencyHz and Name from the original `data`,
            // not from resultsSampleData. It runs when ApplyConversion is called below.
            var inverseFFTFilter = new SampleConverter((convertFrom, convertFromInfo, convertToInfo) =>
            {
                double[] timeDomainData = convertFrom.ToArray();

                // Build and cache the analysis
                var analysisBuilder = new FourierAnalysisBuilder();

                analysisBuilder
                    .IsSampleDataComplex(data.IsComplex)
                    .SampleRate((double)data.SampleFrequencyHz)
                    .IsPhaseInfoProvided(true);

                // When the configured window has no entry in WindowRoutines, no windowing routine
                // is passed to the builder.
                if (WindowRoutines.TryGetValue(this.settings.Window, out IWindowingRoutine fftWindowRoutine))
                {
                    analysisBuilder.WindowingRoutine(fftWindowRoutine, WindowCache, settings.UseScaledWindowing);
                }

                analysisBuilder.TimeDomainData(timeDomainData);

                IFFTAnalysisWrapper analysis = analysisBuilder.Build();

                double[] ampSpectrum = analysis.AmplitudeSpectrum;
                double[] phaseSpectrum = analysis.PerformanceIntensivePhaseSpectrumClone;

                // Combine phase and amplitude data from the analysis into something able to be IFFT'd.
                double[] complexFourierData = BufferCache.GetBuffer(ampSpectrum.Length * 2, false);

                // The buffer is requested at twice the spectrum length, so half its length is the
                // bin count. For example, 1 MHz over 1000 bins gives 1 kHz per bin.
                double binWidth = (double)data.SampleFrequencyHz / (complexFourierData.Length / 2);

                // Each bin is interleaved as real then imaginary, with magnitude equal to the
                // square root of the amplitude value. Amplitude 4 at phase 0 becomes (2, 0).
                for (int i = 0; i < ampSpectrum.Length; i++)
                {
                    complexFourierData[2 * i] = Math.Sqrt(ampSpectrum[i]) * Math.Cos(phaseSpectrum[i]);
                    complexFourierData[2 * i + 1] = Math.Sqrt(ampSpectrum[i]) * Math.Sin(phaseSpectrum[i]);
                }

                // Ranges are looked up by channel name, so each channel can have its own set.
                var attenuationRangeList = settings.GetAttenuationRange(data.Name);

                var spurHost = analysis as IHasSpurs;
                // fch is null when the analysis does not implement IHasSpurs or reports no
                // fundamentals, and then no suppression range is added.
                var fch = (analysis as IHasSpurs)?.Fundamentals.FirstOrDefault();

                //suppress fundamental detector
                if (spurHost != null && fch != null && settings.SuppressFundamental)
                {
                    // The band is the fundamental frequency plus or minus the bin count times the
                    // bin width. A 10 kHz fundamental with 1 kHz bins and 3 suppression bins gives
                    // 7 kHz to 13 kHz.
                    var fuLowerBound = fch.Frequency - (binWidth * settings.SuppressFundamentalBins);
                    var fuUpperBound = fch.Frequency + (binWidth * settings.SuppressFundamentalBins);

                    // The suppression band is appended as one more range at 150 dB, so it goes
                    // through the same attenuation loop as the user ranges.
                    attenuationRangeList = attenuationRangeList.Concat(
                        Enumerable.Repeat(new UserDefinedAttenuationRange("Fundamental Suppression", fuLowerBound, fuUpperBound, 150, data.Name), 1));
                }
                // Attenuation in Frequency Domain
                foreach (UserDefinedAttenuationRange aR in attenuationRangeList)
                {
                    // For complex data, each bound is shifted up by half the sample rate before
                    // conversion to bins. At 1 MHz, a bound of -100 kHz becomes 400 kHz.
                    double negativeNyquist = (double)data.SampleFrequencyHz / 2;
                    double upperFreq = data.IsComplex ? aR.UpperBound + negativeNyquist : aR.UpperBound;
                    double lowerFreq = data.IsComplex ? aR.LowerBound + negativeNyquist : aR.LowerBound;

                    // The cast truncates toward zero, so a bound of 7.9 bins becomes bin 7.
                    int upperBin = (int)(upperFreq / binWidth);
                    int lowerBin = (int)(lowerFreq / binWidth);

                    // Converts dB to a linear amplitude factor: 20 dB gives 0.1 and 150 dB gives
                    // about 3.16e-8.
                    double atten = Math.Pow(10, -aR.Attenuation / 20);

                    for (int j = 0; j < complexFourierData.Length / 2; j++)
                    {
                        // Both limits are exclusive, so lowerBin 7 and upperBin 13 attenuate bins
                        // 8 to 12 only. Overlapping ranges multiply their factors.
                        if (j > lowerBin && j < upperBin)
                        {
                            complexFourierData[2 * j] *= atten;
                            complexFourierData[2 * j + 1] *= atten;
                        }
                    }
                }

                double[] result;

                // The transform is chosen by the input's IsComplex flag. Its output becomes the
                // converted samples.
                if (data.IsComplex)
                {
                    result = FourierTransforms.ComplexFFTW(complexFourierData);
                }
                else
                {
                    result = FourierTransforms.RealFFTW(complexFourierData);
                }

                return result;
            });

            // The conversion note is set on a clone of the metadata, not on metaData itself.
            var conversionMetaData = (DataMetaInformation)metaData.Clone();
            conversionMetaData.ConversionNotes = "Attenuated frequency ranges.";
            resultsSampleData.ApplyConversion(conversionMetaData, inverseFFTFilter);

            #endregion Convert data from sample to V

            // Runs after the conversion, so the statistics describe the attenuated signal.
            ResultAnnotation(metaData);

            // The plot name is the last dot-separated part of SourcePath: "a.b.ch1" gives "ch1",
            // and a path with no dots is used whole.
            GenerateXyResultData(metaData.SourcePath.Split('.').Last());
        }

        /// <summary>
        /// The explicit interface implementation returns the same XyResultData as
        /// DoGetAnalyzedData.
        /// </summary>
        IXyAnalysisData ISampleAnalyzer<IXyAnalysisData>.GetAnalyzedData()
        {
            return XyResultData;
        }

        protected override object DoGetAnalyzedData()
        {
            return this.XyResultData;
        }

        /// <summary>
        /// Helper method to add a result parameter to the results collection.
        /// </summary>
        /// <param name="result">The result to add.</param>
        /// <param name="data">The value to add.</param>
        /// <param name="validator">The validator.</param>
        protected void AddParameterToCollection(StandardResults result, double data, VirtualRangeValidator<double> validator)
        {
            // Uses the sourceIndex set by the most recent ResultAnnotation.
            this.AddParameterToCollection(result.Name, result.UniqueId, data, validator, this.sourceIndex);
        }

        /// <summary>
        /// Helper method to add a result parameter to the results collection.
        /// </summary>
        /// <param name="result">The result to add.</param>
        /// <param name="data">The value to add.</param>
        /// <param name="validator">The validator.</param>
        protected void AddParameterToCollection(string nameSuffix, StandardResults result, double data, VirtualRangeValidator<double> validator)
        {
            // The suffix is appended to the result name, for example Min with "-I" becomes
            // "Min-I".
            this.AddParameterToCollection(result.Name + nameSuffix, result.UniqueId, data, validator, this.sourceIndex);
        }

        private void ResultAnnotation(DataMetaInformation metaData)
        {
            // Set before any parameter is added, because every AddParameterToCollection overload
            // reads it.
            this.sourceIndex = metaData.SourceId;

            this.ResetResults();

            // Offset-binary data is converted in resultsSampleData before any statistic is
            // computed from it.
            if (metaData.Format == BinaryNumberFormat.OffsetBinary)
            {
                metaData.ApplyOffsetBinaryConversion(this.resultsSampleData);
            }

            decimal freq = this.resultsSampleData.SampleFrequencyHz;
            int sampSize = this.resultsSampleData.SampleCount;

            this.AddDateTime();
            this.AddSamples(freq, sampSize);

            MathFunctions.MinMaxAvg(resultsSampleData.YData, out double min, out double max, out double avg);
            var stepSize = max - min;
            double rms = MathFunctions.CalculateRMS(resultsSampleData.YData);
            // Transition noise is computed relative to the average found just above.
            double tran = DortaTor.Csa.Analysis.SignalProcessing.CalcTransitionNoise(resultsSampleData.YData, avg);

            var scale = metaData.DisplayScale;
            var offset = metaData.DisplayOffset;
            var originalFormat = metaData.Format;
            // This changes the same metaData object built in ProcessData, which stays
            // FloatingPoint afterwards.
            metaData.Format = BinaryNumberFormat.FloatingPoint;

            // For complex data, I-channel statistics reuse the standard result entries with the
            // "-I" suffix. Q-channel statistics use their own Q result entries.
            if (resultsSampleData.IsComplex)
            {
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.Min, min, MinValidator);
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.Max, max, MaxValidator);
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.Range, stepSize, RangeValidator);
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.Average, avg, AvgValidator);
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.RMS, rms, RmsValidator);
                this.AddParameterToCollection(ISamplesSuffix, StandardResults.TransNoise, tran, TransNoiseValidator);

                var qSamples = ((IComplexSampleData)resultsSampleData).QSamples;

                MathFunctions.MinMaxAvg(qSamples.YData, out min, out max, out avg);
                stepSize = max - min;
                rms = MathFunctions.CalculateRMS(qSamples.YData);
                tran = DortaTor.Csa.Analysis.SignalProcessing.CalcTransitionNoise(qSamples.YData, avg);

                this.AddParameterToCollection(StandardResults.MinQ, min, MinValidator);
                this.AddParameterToCollection(StandardResults.MaxQ, max, MaxValidator);
                this.AddParameterToCollection(StandardResults.RangeQ, stepSize, RangeValidator);
                this.AddParameterToCollection(StandardResults.AverageQ, avg, AvgValidator);
                this.AddParameterToCollection(StandardResults.RMSQ, rms, RmsValidator);
                this.AddParameterToCollection(StandardResults.TransNoiseQ, tran, TransNoiseValidator);
            }
            else
            {
                // Real data records the six statistics under the unsuffixed standard names.
                this.AddParameterToCollection(StandardResults.Min, min, MinValidator);
                this.AddParameterToCollection(StandardResults.Max, max, MaxValidator);
                this.AddParameterToCollection(StandardResults.Range, stepSize, RangeValidator);
                this.AddParameterToCollection(StandardResults.Average, avg, AvgValidator);
                this.AddParameterToCollection(StandardResults.RMS, rms, RmsValidator);
                this.AddParameterToCollection(StandardResults.TransNoise, tran, TransNoiseValidator);
            }
        }

        /// <summary>
        /// Some analyzers need to be able to describe the X and Y data for plotting
        /// </summary>
        /// <param name="name">The name of the result, should just be applyed once.</param>
        private void GenerateXyResultData(string name)
        {
            string xDataLabel = "Time (ms)";
            string yDataLabel = "Amplitude (codes)";

            // Plot data takes the X and Y arrays of the converted resultsSampleData.
            XyResultData = new XyAnalysisData(name, xDataLabel, yDataLabel, resultsSampleData.XData, resultsSampleData.YData);
        }

        /// <summary>
        /// Adds the sample frequency (in MHz) and the sample count to the results.
        /// </summary>
        /// <param name="sampFreq">The sample frequency in Hz.</param>
        /// <param name="sampSize">The number of samples.</param>
        private void AddSamples(decimal sampFreq, int sampSize)
        {
            // Converts Hz to MHz to match FreqValidator's Mega prefix: 250000000 Hz gives 250.
            this.AddParameterToCollection(StandardResults.SampleFreq, (double)sampFreq / 1e6, FreqValidator);
            this.AddParameterToCollection(StandardResults.Samples, sampSize, CountValidator);
        }

        private static readonly string ISamplesSuffix = "-I";

        /// <summary>
        /// All validators are built with the full double range and double.Epsilon. Only
        /// FreqValidator adds a prefix and unit.
        /// </summary>
        private static readonly VirtualRangeValidator<double> MinValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);
        private static readonly VirtualRangeValidator<double> MaxValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);
        private static readonly VirtualRangeValidator<double> RangeValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);
        private static readonly VirtualRangeValidator<double> AvgValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);
        private static readonly VirtualRangeValidator<double> RmsValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);
        private static readonly VirtualRangeValidator<double> FreqValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.Mega, Units.Hz);
        private static readonly VirtualRangeValidator<double> CountValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);

        private static readonly VirtualRangeValidator<double> TransNoiseValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon);

        /// <summary>
        /// Static, so every analyzer instance shares the window cache and the buffer cache below.
        /// </summary>
        private static readonly DefaultWindowCache WindowCache = new BigWindowCache();
        private static readonly BigBufferCache<double> BufferCache = new BigBufferCache<double>();

        #endregion Methods

        /// <summary>
        /// FlatTop maps to LowSidelobe, and BH7 and BH7CGScaled both use BlackmanHarrisSevenTap.
        /// Any mode missing here gets no windowing routine.
        /// </summary>
        private static readonly Dictionary<SignalWindowingMode, IWindowingRoutine> WindowRoutines = new Dictionary<SignalWindowingMode, IWindowingRoutine>()
        {
            { SignalWindowingMode.BH4, new BlackmanHarrisFourTap() },
            { SignalWindowingMode.BH7, new BlackmanHarrisSevenTap() },
            { SignalWindowingMode.BH7CGScaled, new BlackmanHarrisSevenTap() },
            { SignalWindowingMode.Hann, new Hann() },
            { SignalWindowingMode.Hamming, new Hamming() },
            { SignalWindowingMode.Blackman, new Blackman() },
            { SignalWindowingMode.ExactBlackman, new ExactBlackman() },
            { SignalWindowingMode.BlackmanHarris, new BlackmanHarris() },
            { SignalWindowingMode.FlatTop, new LowSidelobe() },
        };

        /// <summary>
        /// Allocates window buffers through ArrayExtensions.AllocateLargeArray, which takes a long
        /// length.
        /// </summary>
        private class BigWindowCache : DefaultWindowCache
        {
            /// <inheritdoc />
            public override double[] AllocateWindowBuffer(long length)
            {
                return ArrayExtensions.AllocateLargeArray<double>(length);
            }
        }
    }
}

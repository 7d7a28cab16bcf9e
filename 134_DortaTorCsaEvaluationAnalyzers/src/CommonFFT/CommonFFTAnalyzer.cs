/*
 * Turns a captured sample record into an FFT amplitude spectrum. Unless the preset is Custom, it
 * also publishes signal metrics such as SNR, SFDR and THD, plus spur results such as harmonics and
 * two-tone products. ProcessData drives each run: it trims the data to an optional user range,
 * reads the per-source metadata and configures a FourierAnalysisBuilder for windowing, symmetry,
 * mixing, tone count and spectrum bounds. GenerateFFT then builds the analysis, after which
 * AddSignalCharacteristics and AddSpurs publish results and chart notes. The builder, the notes
 * list and the last window settings are kept per metadata source id, while sourceIndex, analyzer
 * and resultData hold only the run in progress. The sample buffer pool, window cache and window
 * routine table are static and shared by every instance, and the settings object is written during
 * runs, so those changes carry into later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Text.RegularExpressions;
using DortaTor.Analysis.Fft;
using DortaTor.Csa.Analysis;
using DortaTor.Csa.Analysis.Enumerations;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT.Helpers;
using DortaTor.Csa.Evaluation.Analyzers.Extensions;
using DortaTor.Csa.Evaluation.Analyzers.Helpers;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Extensions;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Analyzers.CommonFFT
{
    /// <summary>
    /// Serves a plain spectrum through GetAnalyzedData and XY chart data through the explicit
    /// interface member; derived classes can replace the builder factory, the sample input hook and
    /// the result hooks.
    /// </summary>
    public class CommonFFTAnalyzer : AnalyzerBase, IFFTAnalyzer, ISampleAnalyzer<IXyAnalysisData>
    {
        /// <summary>
        /// BigWindowCache allocates window buffers through the large-array helper; the cache is
        /// passed to the builder together with each windowing routine.
        /// </summary>
        private static readonly DefaultWindowCache WindowCache = new BigWindowCache();
        /// <summary>
        /// Pool of double buffers that GenerateFFT borrows for the converted samples and returns in
        /// its finally block.
        /// </summary>
        private static readonly BigBufferCache<double> BufferCache = new BigBufferCache<double>();
        private static readonly IBufferProvider<double> BufferProvider = new DefaultBufferProvider();
        /// <summary>
        /// BH7 and BH7CGScaled share the seven-tap routine and differ only through the
        /// scaled-windowing flag that ProcessData sets for BH7CGScaled. A window mode missing from
        /// this table leaves the builder without a windowing routine.
        /// </summary>
        private static readonly Dictionary<SignalWindowingMode, IWindowingRoutine> WindowRoutines = new Dictionary<SignalWindowingMode, IWindowingRoutine>
        {
            { SignalWindowingMode.BH4, new BlackmanHarrisFourTap() },
            { SignalWindowingMode.BH7, new BlackmanHarrisSevenTap() },
            { SignalWindowingMode.BH7CGScaled, new BlackmanHarrisSevenTap() },
            { SignalWindowingMode.Hann, new Hann() },
            { SignalWindowingMode.Hamming, new Hamming() },
            { SignalWindowingMode.Blackman, new Blackman() },
            { SignalWindowingMode.ExactBlackman, new ExactBlackman() },
            { SignalWindowingMode.BlackmanHarris, new BlackmanHarris() },
            { SignalWindowingMode.LowSidelobe, new LowSidelobe() },
        };
        /// <summary>
        /// Group 2 is an optional minus and one digit, group 3 the digit after F (the last one when
        /// several follow, as a repeated group keeps its final capture); "2F1-1F2" yields the pairs
        /// (2,1) and (-1,2).
        /// </summary>
        private static readonly Regex FindWeights = new Regex(@"((-?\d)F(\d)+)");
        /// <summary>
        /// Matches a bare fundamental label such as F1 or -F2, whose power AddSpurs reports in dBFS
        /// rather than dBc.
        /// </summary>
        private static readonly Regex FindFundamentals = new Regex(@"^-?F[12]$");
        /// <summary>
        /// These validators are unbounded and differ only in prefix and unit, which is what tags
        /// each published value.
        /// </summary>
        private static readonly DoubleRangeValidator NphValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.dBFSPerHz);
        private static readonly DoubleRangeValidator AbnValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.Volts);
        private static readonly DoubleRangeValidator SnrValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.Volts);
        private static readonly DoubleRangeValidator SnrfsValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.Volts);
        private static readonly DoubleRangeValidator FreqValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.Mega, Units.Hz);
        private static readonly DoubleRangeValidator CountValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.None);
        private static readonly DoubleRangeValidator DbcPowerValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.dBc);
        private static readonly DoubleRangeValidator DbfsPowerValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.dBFS);
        /// <summary>
        /// Reads the UniqueId of every public field of StandardResults through reflection; the
        /// Select is lazy, so it runs again each time ProcessData enumerates the sequence.
        /// </summary>
        private static readonly IEnumerable<string> StandardParameterUniqueIds = typeof(StandardResults).GetFields().Select(fi => ((StandardResults)fi.GetValue(null)).UniqueId);

        /// <summary>
        /// Window, averaging count and scaling used by the last FFT for each source, compared
        /// before a builder is created.
        /// </summary>
        private readonly Dictionary<int, PreviousSettingsInfo> previousSettings = new Dictionary<int, PreviousSettingsInfo>();
        /// <summary>
        /// Reached through the Builder property with the current sourceIndex; ProcessData stores
        /// null for the source at the end of a successful run.
        /// </summary>
        private readonly Dictionary<int, FourierAnalysisBuilder> builderDict = new Dictionary<int, FourierAnalysisBuilder>();
        /// <summary>
        /// ProcessData replaces a source's list on every run; SetSpectrumBoundFractions and AddNote
        /// append to it.
        /// </summary>
        private readonly Dictionary<int, List<IXyNote>> notesStore = new Dictionary<int, List<IXyNote>>();

        private double displayScale;
        /// <summary>
        /// Source id of the run in progress; Builder, notes and parameter results all key on it, so
        /// it must be set before any of them is used.
        /// </summary>
        private int sourceIndex;
        private FFTSettings settings;
        private double[] resultData;
        /// <summary>
        /// Built by GenerateFFT, read by AddSpurs and AddSignalCharacteristics, and cleared at the
        /// end of ProcessData.
        /// </summary>
        private IFFTAnalysisWrapper analyzer;
        /// <summary>
        /// Set by CheckIfTwoTone and passed on by GetLegacyName and GetLegacyId so result labels
        /// map to their two-tone forms.
        /// </summary>
        private bool isTwoTone;
        /// <summary>
        /// NaN when no fundamental is found; keeps the previous run's value when phase tracking is
        /// off or the preset is Custom.
        /// </summary>
        private double phaseOfMaxAmplitude;
        private ValidationMessageProvider validation;

        /// <summary>
        /// The validation provider is opened under the runtime type name, so derived analyzers
        /// report under their own names; usePhaseInfo turns on the fundamental phase lookup in
        /// GenerateFFT.
        /// </summary>
        public CommonFFTAnalyzer(FFTSettings settings, bool usePhaseInfo = false)
            : base(settings)
        {
            this.settings = settings;
            UsePhaseInfo = usePhaseInfo;
            this.validation = ValidationMessageService.OpenProvider(GetType().Name);
        }

        /// <summary>
        /// False when no settings were given; ProcessData overwrites the settings flag with the
        /// data's complex flag on each run.
        /// </summary>
        public bool IsComplex => settings?.IsComplex ?? false;

        internal bool UsePhaseInfo { get; set; }

        internal double PhaseOfMaxAmplitude => phaseOfMaxAmplitude;

        /// <summary>
        /// The getter returns null both when no entry exists for sourceIndex and when the stored
        /// entry is null; the setter adds or overwrites the entry of the current source.
        /// </summary>
        protected FourierAnalysisBuilder Builder
        {
            get
            {
                if (builderDict.TryGetValue(sourceIndex, out FourierAnalysisBuilder builder))
                {
                    return builder;
                }

                return null;
            }

            set
            {
                builderDict[sourceIndex] = value;
            }
        }

        protected IXyAnalysisData XyResultData { get; set; }

        /// <summary>
        /// Null until a run produces a spectrum, and an empty array when the data had no samples or
        /// no positive sample rate.
        /// </summary>
        public double[] GetAnalyzedData() => DoGetFFTYData();

        IXyAnalysisData ISampleAnalyzer<IXyAnalysisData>.GetAnalyzedData() => DoGetXyAnalyzedData();

        /// <summary>
        /// The order of steps matters: the range cut and the offset-binary conversion must come
        /// before the FFT, the builder must be fully configured before GenerateFFT calls Build, and
        /// the XY data is created only after bounds and spurs have filled the notes list. Throws
        /// for null data, an empty DataHistory, an invalid range or invalid spectrum bounds.
        /// </summary>
        public override void ProcessData(ISampleData data)
        {
            data.AssertNotNull("data");

            if (data.DataHistory == null || !data.DataHistory.Any())
            {
                throw new ArgumentException("FFTAnalyzer.ProcessData() ISample data does not contain a DataHistory or the DataHistory is empty.");
            }

            // GetRange takes an inclusive end index, so a start of 100 with a count of 4096 keeps
            // samples 100 to 4195.
            if (this.TryGetSpecifiedRange(data.Name, out UserDefinedRange range))
            {
                var maxSampleCount = ValidateRangeInput(range.StartIndex, range.MaxSampleCount, data);

                data = data.GetRange(range.StartIndex, maxSampleCount + range.StartIndex - 1);
            }

            // Format, display scale, source id and every meta value are read from the first
            // history entry only.
            var metaData = new DataMetaInformation(data.DataHistory.First());

            // These writes go to the shared settings object, so scaled windowing and DC offset
            // removal stay on for later runs even after another window is chosen.
            if (settings.Window == SignalWindowingMode.BH7CGScaled)
            {
                settings.UseScaledWindowing = true;
                settings.UseDCOffsetCorrection = true;
            }

            settings.IsComplex = data.IsComplex;

            // patch for converting offset-binary to twos complement (only converts when needed)
            if (metaData.Format == BinaryNumberFormat.OffsetBinary)
            {
                // Cloning first leaves the caller's samples in offset-binary form.
                data = (ISampleData)data.Clone();
                metaData.ApplyOffsetBinaryConversion(data);
            }

            displayScale = metaData.DisplayScale;
            sourceIndex = metaData.SourceId;

            // A builder is created only when none is stored for this source. isDataValid reports
            // whether window, averaging and scaling match the source's previous run; the base
            // factory ignores it.
            if (Builder == null)
            {
                if (!previousSettings.TryGetValue(sourceIndex, out PreviousSettingsInfo prevSource))
                {
                    prevSource = previousSettings[sourceIndex] = new PreviousSettingsInfo();
                }

                // IsDataValid is true only when the window, its scaling and the averaging count match
                // the last run for this source. A new entry starts at the default values.
                bool isDataValid = prevSource.IsDataValid(settings.Window, settings.AveragingIterations, settings.UseScaledWindowing);
                Builder = GetFourierAnalysisBuilder(metaData.SourceId, metaData.UniqueId, isDataValid);
            }

            Builder.BufferProvider(BufferProvider);
            Builder.IsPhaseInfoProvided(true);
            Builder.SpectrumSymmetry(settings.IsComplex ? Symmetries.SymmetricAboutDC : Symmetries.SymmetricAboutNyquist);
            // Mixing is set up only when metadata says the DDC is on and gives an NCO frequency.
            // It is flagged off for an NCO within 1e-6 of zero, the spectrum is shifted by the
            // negated NCO frequency, and the complex-to-real flag is applied only when its key
            // exists.
            if (metaData.TryGetMetaInfo("IsDDCOn", out bool mixing) && mixing && metaData.TryGetMetaInfo("NcoFrequency", out double ncoFreq))
            {
                Builder.HasPostConversionMixing(!IsApproachingZero(ncoFreq));

                Builder.PostConversionMixing(-ncoFreq);

                if (metaData.TryGetMetaInfo("IsComplexToRealConversionEnabled", out bool c2rEnabled))
                {
                    Builder.IsComplexToReal(c2rEnabled);
                }
            }

            // With zero tones and no spur setup, a Custom run produces only the spectrum and the
            // sample rate and count results.
            if (settings.Preset == FFTAnalysisKind.Custom)
            {
                Builder.NumberOfTones(0);
            }
            else
            {
                ConfigureNTone(metaData);
            }

            Builder.SampleRate((double)data.SampleFrequencyHz);
            sourceIndex = metaData.SourceId;
            // A fresh list replaces the source's notes, so notes from the previous run are
            // dropped.
            var notes = notesStore[sourceIndex] = new List<IXyNote>(5);

            // Clearing the builder before rethrowing makes the next call for this source start
            // from a new builder.
            try
            {
                SetSpectrumBoundFractions(metaData, (double)data.SampleFrequencyHz);
            }
            catch
            {
                Builder = null;
                throw;
            }

            // reset our results
            resultData = null;
            this.ResetResults(sourceIndex);

            // generate the FFT
            GenerateFFT(data, data.IsComplex, metaData);

            // characterize the signal, but only when FFT analysis is requested
            if (settings.Preset != FFTAnalysisKind.Custom)
            {
                AddSignalCharacteristics();
                AddSpurs();
            }

            // now add our result data; this needs to be done after all our params have been processed
            var xName = metaData.SourcePath.Split('.').Last();
            GenerateXyResultData(xName, notes, resultData);
            AddDateTime();

            const string virtualPrefix = "virtual-parameter-";
            // Selects the results whose ids start with the virtual prefix, a hyphen and the source
            // index, or whose id with the prefix prepended matches a StandardResults id.
            InitAccessControl(ResultsCollection.Where(p => p.UniqueId.StartsWith(virtualPrefix + "-" + sourceIndex, System.StringComparison.InvariantCulture) || StandardParameterUniqueIds.Contains(virtualPrefix + p.UniqueId)));

            // With both cleared, the next call for this source builds a new analysis from scratch.
            analyzer = null;
            Builder = null;
            OnDataProcessChange();
        }

        /// <summary>
        /// Factory hook; this base form ignores all three arguments and returns a new builder on
        /// every call.
        /// </summary>
        protected virtual FourierAnalysisBuilder GetFourierAnalysisBuilder(int sourceId, Guid dataId, bool isDataValid)
        {
            return new FourierAnalysisBuilder();
        }

        /// <summary>
        /// Also clears the cached spectrum so GetAnalyzedData returns null after a reset.
        /// </summary>
        protected override void ResetResults()
        {
            base.ResetResults();

            resultData = null;
        }

        protected override object DoGetAnalyzedData()
        {
            return GetAnalyzedData();
        }

        protected virtual IXyAnalysisData DoGetXyAnalyzedData()
        {
            return XyResultData;
        }

        protected virtual double[] DoGetFFTYData()
        {
            return resultData;
        }

        /// <summary>
        /// The array is a pooled buffer that GenerateFFT releases once Build returns, so an
        /// override must not keep a reference to it.
        /// </summary>
        protected virtual void AddData(double[] doubleData, int sourceId, Guid dataId)
        {
            Builder.TimeDomainData(doubleData);
        }

        /// <summary>
        /// The x values are bin indices 0 to N-1, not frequencies, and the notes passed in are the
        /// live per-source list.
        /// </summary>
        protected virtual void GenerateXyResultData(string name, IEnumerable<IXyNote> notes, double[] yData)
        {
            XyResultData = new XyAnalysisData(name, "Frequency Bin", "Amplitude", Enumerable.Range(0, yData.Length).Select(i => (double)i), yData, notes, yData.Length);
        }

        /// <summary>
        /// The label is mapped by GetLegacyName and GetLegacyId to a StandardResults name and id,
        /// or else to its legacy two-tone form, and the result is tagged with the current
        /// sourceIndex.
        /// </summary>
        protected void AddParameterToCollection(string result, double data, VirtualRangeValidator<double> validator)
        {
            AddParameterToCollection(GetLegacyName(result), GetLegacyId(result), data, validator, sourceIndex);
        }

        /// <summary>
        /// The 1e-6 threshold is inclusive; it is applied to the NCO frequency, the sample rate and
        /// dBc amplitudes.
        /// </summary>
        private static bool IsApproachingZero(double value)
        {
            return Math.Abs(value) <= 0.000001;
        }

        /// <summary>
        /// Turns a legacy two-tone name into a four-value sort key. Each regex match adds its
        /// coefficient and its tone digit, and a failed parse adds 0.
        /// </summary>
        private static TwoToneWeight GetWeight(string input)
        {
            var matches = FindWeights.Matches(input);
            var values = new List<int>();
            foreach (Match match in matches)
            {
                foreach (var group in Enumerable.Range(2, 2))
                {
                    _ = int.TryParse(match.Groups[group].Value, out int val);
                    values.Add(val);
                }
            }

            // No match, or a leading coefficient of 0, yields the shared Zero instance, so every
            // constructed weight starts with a nonzero value.
            if (values.Count == 0 || values[0] == 0)
            {
                return TwoToneWeight.Zero;
            }

            // A single pair is padded, so "2F1" gives [2,1,0,0]; two pairs give "2F1-1F2" as
            // [2,1,-1,2], and any other count makes the constructor throw.
            if (values.Count == 2)
            {
                values.Add(0);
                values.Add(0);
            }

            return new TwoToneWeight(values.ToArray());
        }

        /// <summary>
        /// Negative values, or a start at or past the end, throw after recording a validation
        /// error. A count that runs past the end is cut: with 4096 samples, start 3500 and count
        /// 1000 it returns 596, and because that is below 1024 a warning is added. A requested
        /// count of 0 throws.
        /// </summary>
        private int ValidateRangeInput(int startIndex, int maxSampleCount, ISampleData data)
        {
            int maximumSampleCount = maxSampleCount;

            // Errors from the previous call are cleared so only this range's messages remain.
            validation.ClearErrors();
            string errorMsg = string.Empty;

            if (startIndex < 0 || maxSampleCount < 0)
            {
                errorMsg = "Start index and max sample count must be positive values";
                validation.AddError(this, nameof(startIndex), ValidationMessageCode.ValueOutOfRange, errorMsg);
                throw new ArgumentOutOfRangeException(errorMsg);
            }

            if (startIndex >= data.SampleCount)
            {
                errorMsg = "Start index can not be greater then sample count";
                validation.AddError(this, nameof(startIndex), ValidationMessageCode.ValueOutOfRange, errorMsg);
                throw new ArgumentOutOfRangeException(errorMsg);
            }

            if (startIndex + maxSampleCount > data.SampleCount)
            {
                maximumSampleCount = data.SampleCount - startIndex;
            }

            if (maximumSampleCount < 1024)
            {
                if (maximumSampleCount == 0)
                {
                    errorMsg = "Max sample count can not be equal to zero";
                    validation.AddError(this, nameof(startIndex), ValidationMessageCode.ValueOutOfRange, errorMsg);
                    throw new ArgumentOutOfRangeException(errorMsg);
                }

                validation.AddMessage(this, "MaxSampleCount", ValidationMessageType.Warning, ValidationMessageCode.ValueOutOfRange, "Please capture more then 1024 for a more accurate analysis");
            }

            return maximumSampleCount;
        }

        /// <summary>
        /// Any exception from the settings lookup is logged and treated as no range; null settings
        /// also give false.
        /// </summary>
        private bool TryGetSpecifiedRange(string channelIdentifier, out UserDefinedRange range)
        {
            range = null;

            try
            {
                if (settings?.CheckIsRangeSpecified(channelIdentifier, out range) == true)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine("Exception occured while attempting to get Range " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Sets up the spur search and amplitude calculation, then the tone count. The fundamental
        /// frequencies are set only with custom bands; otherwise no fundamental provider or
        /// frequency is given to the builder.
        /// </summary>
        private void ConfigureNTone(DataMetaInformation metaData)
        {
            Builder.SpurProvider(new CustomSpurProvider<TypicalNToneAnalysis>(settings.NumberOfHarmonics, settings.CustomBandSettings.UserDefinedSpurs));
            Builder.CarrierWaveAmplitudeCalculator(CarrierWaveAmplitudeCalculators.SumOfComponentAmplitudes);
            if (settings.UseCustomBandCalculation)
            {
                // The bin widths come from the settings, and HarmonicBins is passed in both the
                // first and the fifth position.
                Builder.SpurAmplitudeCalculator(new CustomSpurAmplitudeCalculator<TypicalNToneAnalysis>(
                    settings.CustomBandSettings.HarmonicBins,
                    settings.CustomBandSettings.FundamentalBins,
                    settings.CustomBandSettings.DcBins,
                    settings.CustomBandSettings.WorstOtherBins,
                    settings.CustomBandSettings.HarmonicBins,
                    settings.CustomBandSettings.UserDefinedSpurs));
            }
            else
            {
                // Without custom bands, the default leakage widths for the window are used, in the
                // calculator's parameter order as in the custom branch.
                Builder.SpurAmplitudeCalculator(new CustomSpurAmplitudeCalculator<TypicalNToneAnalysis>(
                    BinConstants.GetDefaultLeakage(settings.Window, SpurType.Harmonic),
                    BinConstants.GetDefaultLeakage(settings.Window, SpurType.Fundamental),
                    BinConstants.GetDefaultLeakage(settings.Window, SpurType.DC),
                    BinConstants.GetDefaultLeakage(settings.Window, SpurType.WorstOther),
                    BinConstants.GetDefaultLeakage(settings.Window, SpurType.Fundamental),
                    Enumerable.Empty<UserDefinedSpur>()));
            }

            // Must run before the tone count is chosen, because it may switch the preset to
            // TwoTone.
            CheckIfTwoTone(metaData);

            if (isTwoTone)
            {
                Builder.NumberOfTones(2);
                // The tones are read even when they go unused; they reach the builder only with
                // custom bands.
                var tones = GetFundamentalsHz(metaData);

                if (settings.UseCustomBandCalculation)
                {
                    Builder.FundamentalTonesProvider(settings.FundamentalProvider.Convert());
                    Builder.FundamentalTones(tones);
                }
            }
            else
            {
                Builder.NumberOfTones(1);

                if (settings.UseCustomBandCalculation)
                {
                    Builder.FundamentalTonesProvider(settings.FundamentalProvider.Convert());
                    // The settings hold MHz and the builder takes Hz, so 10.5 becomes 10 500 000.
                    Builder.FundamentalTone(settings.CustomBandSettings.Fundamental1 * 1e6);
                }
            }
        }

        /// <summary>
        /// Both metadata keys must be present for the metadata values to be used; otherwise the
        /// custom band values are used, and without custom bands zeros are returned. Every input is
        /// in MHz and is scaled by 1e6.
        /// </summary>
        private double[] GetFundamentalsHz(IDataMetaInformation metaData)
        {
            double hzFundamental1;
            double hzFundamental2;

            if (metaData.TryGetMetaInfo("UserInputFund1MHz", out hzFundamental1) &&
                metaData.TryGetMetaInfo("UserInputFund2MHz", out hzFundamental2))
            {
                return new double[2] { hzFundamental1 * 1e6, hzFundamental2 * 1e6 };
            }
            else
            {
                if (settings.UseCustomBandCalculation)
                {
                    return new double[2] { settings.CustomBandSettings.Fundamental1 * 1e6, settings.CustomBandSettings.Fundamental2 * 1e6 };
                }
                else
                {
                    return new double[2] { 0.0, 0.0 };
                }
            }
        }

        /// <summary>
        /// Comparison for List.Sort. Two unweighted names compare ordinally by legacy name.
        /// Otherwise TwoToneWeight decides, placing unweighted names before weighted ones. Zero is
        /// compared by reference to the shared instance that GetWeight returns.
        /// </summary>
        private int SortSpursByName(ISpur spur1, ISpur spur2)
        {
            int result;
            var weight1 = GetWeight(FFTAnalyzersHelpers.ConvertToLegacyName(spur1.Label, false).FormatToLegacyTwoTone());
            var weight2 = GetWeight(FFTAnalyzersHelpers.ConvertToLegacyName(spur2.Label, false).FormatToLegacyTwoTone());

            if (weight1 == TwoToneWeight.Zero && weight2 == TwoToneWeight.Zero)
            {
                result = string.Compare(FFTAnalyzersHelpers.ConvertToLegacyName(spur1.Label, false), FFTAnalyzersHelpers.ConvertToLegacyName(spur2.Label, false), StringComparison.Ordinal);
            }
            else
            {
                result = weight1.CompareTo(weight2);
            }

            return result;
        }

        /// <summary>
        /// Publishes frequency and power for each spur in name order, adds a chart note for each,
        /// then handles the worst other spur. Nothing happens without a spur-capable analysis, with
        /// a Custom preset or with an empty spectrum.
        /// </summary>
        private void AddSpurs()
        {
            if (analyzer is IHasSpurs analysis &&
                settings.Preset != FFTAnalysisKind.Custom &&
                resultData.Length != 0)
            {
                // Nyquist in MHz over half the bin count, which reduces to fs/1e6/N: 100 MHz with
                // 8192 values gives about 0.0122 MHz per bin.
                var megaHzPerBin = (((double)analyzer.SampleRate / 1e6 / 2.0) / (resultData.Length / 2.0));

                var spurs = new List<ISpur>(analysis.Spurs);

                // The user spurs included in noise are evaluated here, at the point where AddRange
                // consumes the iterator.
                spurs.AddRange(AddNoiseIncludedSpurs(analysis));

                spurs.Sort(SortSpursByName);

                foreach (var spur in spurs)
                {
                    AddParameterToCollection(spur.Label + " Frequency", spur.Frequency, FreqValidator);
                    // A spur that is not a concrete Spur aborts the whole run, since the power and
                    // note steps need Spur members.
                    if (!(spur is Spur concrete))
                    {
                        throw new InvalidOperationException("All FFT Analyzer ISpurs must be castable to Spur");
                    }

                    // dBc is used only for a SpurWithDBc when no full-scale power is preferred,
                    // its dBc value is not within 1e-6 of zero, its label has no "DC" and the
                    // label is not a bare fundamental; every other case reports dBFS.
                    if (concrete is SpurWithDBc spurWithDBc && !settings.PreferFullScalePower && !IsApproachingZero(spurWithDBc.AmplitudeDBc) &&
                        !spurWithDBc.Label.Contains("DC") && !FindFundamentals.Match(spurWithDBc.Label).Success)
                    {
                        AddParameterToCollection(spur.Label + " Power", spurWithDBc.AmplitudeDBc, DbcPowerValidator);
                    }
                    else
                    {
                        AddParameterToCollection(spur.Label + " Power", concrete.AmplitudeDBFS, DbfsPowerValidator);
                    }

                    AddNote(concrete, analysis, megaHzPerBin);
                }

                // Reported only for an n-tone analysis with no user-defined spurs; here the dBc
                // choice skips the zero and label tests used above.
                if (analysis is TypicalNToneAnalysis nToneAnalysis &&
                    !settings.CustomBandSettings.UserDefinedSpurs.Any())
                {
                    AddNote(nToneAnalysis.WorstOther, analysis, megaHzPerBin);
                    AddParameterToCollection(StandardResults.WorstOtherFreq, nToneAnalysis.WorstOther.Frequency, FreqValidator);
                    if (nToneAnalysis.WorstOther is SpurWithDBc spurWithDBc && !settings.PreferFullScalePower)
                    {
                        AddParameterToCollection(StandardResults.WorstOtherPow, spurWithDBc.AmplitudeDBc, DbcPowerValidator);
                    }
                    else
                    {
                        AddParameterToCollection(StandardResults.WorstOtherPow, nToneAnalysis.WorstOther.AmplitudeDBFS, DbfsPowerValidator);
                    }
                }
            }
        }

        /// <summary>
        /// Each enabled user spur that is not excluded from noise has its frequency expression
        /// evaluated against the found spurs and then aliased into the analysed band. It becomes a
        /// Spur with the user's name and type None.
        /// </summary>
        private IEnumerable<ISpur> AddNoiseIncludedSpurs(IHasSpurs analysis)
        {
            foreach (var item in settings.CustomBandSettings.UserDefinedSpurs.Where(s => s.IsEnabled && !s.IsExcludedFromNoise))
            {
                var frequency = SpurVariableEvaluator.EvaluateFrequency(analysis.Spurs, item.Freq);
                frequency = analysis.Alias(frequency);
                var spur = new Spur(analysis, frequency, item.Name, SpurTypes.None);

                yield return spur;
            }
        }

        /// <summary>
        /// A Worst Other spur carries the override label from the settings and any other spur an
        /// empty text; the note goes into the current source's list.
        /// </summary>
        private void AddNote(Spur spur, IHasSpurs nTone, double megaHzPerBin)
        {
            string noteText = spur.Label.EqualsOrdinal("Worst Other", true) ? settings.OverrideWorstOtherLabel : String.Empty;
            notesStore[sourceIndex].Add(FFTAnalyzersHelpers.GenerateNote(spur, nTone, megaHzPerBin, displayScale, noteText));
        }

        /// <summary>
        /// Copies the samples into a pooled buffer, optionally removes the DC offset and
        /// normalizes, hands the samples to the builder and records the settings for the next
        /// validity check. It then builds the analysis and keeps its amplitude spectrum; the sample
        /// rate and count results are added only after a build that did not throw.
        /// </summary>
        private void GenerateFFT(ISampleData data, bool isComplex, DataMetaInformation metaData)
        {
            decimal sampFreq = data.SampleFrequencyHz;
            var sampSize = data.SampleCount;

            double[] sampleData = null;
            // With no samples or no positive rate, the spectrum is empty and the sample results
            // are skipped; AddSpurs then also does nothing.
            if (sampSize == 0 || IsApproachingZero((double)sampFreq) || sampFreq <= 0.0M)
            {
                resultData = new double[0];
                return;
            }

            try
            {
                // extract our raw sample data and cast it to double
                if (isComplex)
                {
                    // Complex samples are interleaved as I,Q pairs, so 4096 samples need 8192
                    // doubles.
                    sampSize *= 2;
                    sampleData = BufferCache.GetBuffer(sampSize, false);
                    ((IComplexSampleData)data).CopyToInterleaved(0, sampleData, 0, sampSize);
                }
                else
                {
                    sampleData = BufferCache.GetBuffer(sampSize, false);
                    data.CopyTo(0, sampleData, 0, sampSize);
                }

                if (settings.UseDCOffsetCorrection)
                {
                    sampleData.EliminateDCOffset(sampSize);
                }

                if (settings.Normalize)
                {
                    sampleData.Normalize(sampSize, metaData.Resolution);
                }

                Builder.PreserveData(false);
                AddData(sampleData, sourceIndex, metaData.UniqueId);
                // Recorded before Build, so these values are stored even if the build then throws.
                previousSettings[sourceIndex].Window = settings.Window;
                previousSettings[sourceIndex].AveragingIterations = settings.AveragingIterations;
                previousSettings[sourceIndex].UseScaledWindowing = settings.UseScaledWindowing;

                if (WindowRoutines.TryGetValue(settings.Window, out IWindowingRoutine windowRoutine))
                {
                    Builder.WindowingRoutine(windowRoutine, WindowCache, settings.UseScaledWindowing);
                }

                Builder.IsSampleDataComplex(isComplex);

                analyzer = Builder.Build();
                resultData = analyzer.AmplitudeSpectrum;

                if (settings.Preset != FFTAnalysisKind.Custom)
                {
                    var nTone = analyzer as IHasSpurs;
                    if (nTone != null)
                    {
                        if (UsePhaseInfo)
                        {
                            // Among the fundamental spurs, the one with the largest raw amplitude
                            // supplies the phase, read at its center bin of the unmodified phase
                            // spectrum.
                            var spurs = nTone.Spurs.OfType<Spur>().Where(s => s.Type == SpurTypes.Fundamental).ToList();
                            if (spurs != null && spurs.Any())
                            {
                                var spur = spurs.OrderByDescending(s => s.AmplitudeRaw).First();
                                phaseOfMaxAmplitude = analyzer.OriginalPhaseSpectrumDoNotMutate[spur.CenterBin];
                            }
                            else
                            {
                                phaseOfMaxAmplitude = double.NaN;
                            }
                        }
                    }
                }

                // Builder warnings are only traced; they are not raised as validation messages.
                analyzer.Warnings.ForEach(
                    w =>
                    {
                        TraceLogger.WriteLine($"{this.GetType().Name}, SourceId={this.sourceIndex}, {w.GetType().Name}, {w.Type}, {w.Message}");
                    });
            }
            finally
            {
                // The buffer returns to the shared pool whether or not the build succeeded.
                if (sampleData != null)
                {
                    BufferCache.ReleaseBuffer(sampleData);
                }
            }

            // Reports the number of real or complex samples, halving the interleaved length for
            // complex data.
            AddSamples(sampFreq, !isComplex ? sampSize : sampSize / 2);
        }

        /// <summary>
        /// When the analysis is not an n-tone analysis, every metric is published as NaN. THD uses
        /// dBFS when either full-scale preference is set and dBc otherwise, and the dynamic range
        /// result is left out when HideDynamicRange is set.
        /// </summary>
        private void AddSignalCharacteristics()
        {
            var unit = settings.PreferFullScalePower || settings.PreferFullScaleThd ? Units.dBFS : Units.dBc;
            var powerValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.Volts);
            var pwrValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, unit);
            var unknownValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.Volts);
            var dBFSValidator = new DoubleRangeValidator(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.dBFS);
            var nToneResult = analyzer as TypicalNToneAnalysis;

            AddParameterToCollection(StandardResults.NoisePerHz, nToneResult?.NoiseSpectralDensity, NphValidator);
            // The average bin noise is converted with DBSq before it is published.
            AddParameterToCollection(StandardResults.AvgBinNoise, nToneResult != null ? MathFunctions.DBSq(nToneResult.AvgBinNoise) : double.NaN, AbnValidator);
            AddParameterToCollection(StandardResults.SNR, nToneResult?.SNR, SnrValidator);
            AddParameterToCollection(StandardResults.SNRFS, nToneResult?.SNRFS, SnrfsValidator);
            AddParameterToCollection(StandardResults.SFDR, nToneResult?.SFDR, powerValidator);
            AddParameterToCollection(StandardResults.THD, unit == Units.dBFS ? nToneResult?.THDdBFS : nToneResult?.THDdBc, pwrValidator);
            AddParameterToCollection(StandardResults.SINAD, nToneResult?.SINAD, unknownValidator);
            if (!settings.HideDynamicRange)
            {
                AddParameterToCollection(StandardResults.DynamicRange, nToneResult?.DynamicRange, dBFSValidator);
            }
        }

        /// <summary>
        /// Maps a result label to its StandardResults name for the current one- or two-tone mode;
        /// an unknown label falls back to its legacy two-tone form, which GetLegacyId also uses as
        /// the id.
        /// </summary>
        private string GetLegacyName(string result)
        {
            var analysisResult = FFTAnalyzersHelpers.ConvertNameToStandardResults(result, this.isTwoTone);

            if (analysisResult == StandardResults.Unknown)
            {
                return result.FormatToLegacyTwoTone();
            }

            return analysisResult.Name;
        }

        private string GetLegacyId(string result)
        {
            var analysisResult = FFTAnalyzersHelpers.ConvertNameToStandardResults(result, this.isTwoTone);

            if (analysisResult == StandardResults.Unknown)
            {
                return result.FormatToLegacyTwoTone();
            }

            return analysisResult.UniqueId;
        }

        /// <summary>
        /// A null value, as produced when there is no n-tone analysis, is published as NaN.
        /// </summary>
        private void AddParameterToCollection(StandardResults result, double? data, VirtualRangeValidator<double> validator)
        {
            AddParameterToCollection(result.Name, result.UniqueId, data.GetValueOrDefault(double.NaN), validator, sourceIndex);
        }

        private void AddSamples(decimal sampFreq, int sampSize)
        {
            // add other useful characteristics
            AddParameterToCollection(StandardResults.SampleFreq, (double)sampFreq, FreqValidator);
            AddParameterToCollection(StandardResults.Samples, sampSize, CountValidator);
        }

        /// <summary>
        /// A metadata IsTwoTone of true switches the shared preset to TwoTone, and that change
        /// persists. A false or missing value never switches it back, because isTwoTone is then
        /// taken from the preset.
        /// </summary>
        private void CheckIfTwoTone(IDataMetaInformation dmi)
        {
            if (dmi.TryGetMetaInfo<bool>("IsTwoTone", out isTwoTone) && isTwoTone)
            {
                settings.Preset = FFTAnalysisKind.TwoTone;
            }

            isTwoTone = settings.Preset == FFTAnalysisKind.TwoTone;
        }

        /// <summary>
        /// Limits the analysed band by fractions of Nyquist, and only for FFT metadata that carries
        /// both keys. A left fraction of 0 or a right fraction of 1 means no limit on that side. A
        /// limit is accepted only inside the 0 to 1 span and strictly inside the other limit, and
        /// it is marked by a note that shades the excluded part in MHz; otherwise a validation
        /// error is recorded and the method throws.
        /// </summary>
        private void SetSpectrumBoundFractions(IDataMetaInformation metaData, double sampleFreq)
        {
            if (metaData is IFFTDataMetaInformation &&
                metaData.TryGetMetaInfo("SpectrumLeftBoundFraction", out double sbLeftBoundFraction) &&
                metaData.TryGetMetaInfo("SpectrumRightBoundFraction", out double sbRightBoundFraction))
            {
                // add appropriate notes for spectrum bounds
                var emptyRange = Numerics.Range<double>.Create(-5, -5);        // xrange doesn't seem to work when single-point values are used
                if (sbLeftBoundFraction != 0)
                {
                    if (sbLeftBoundFraction > 0 && sbLeftBoundFraction < sbRightBoundFraction)
                    {
                        Builder.SpectrumLeftBoundFraction(sbLeftBoundFraction);
                        // With 200 MHz and a left fraction of 0.1 this shades 0 to 10 MHz.
                        var xRange = Numerics.Range<double>.Create(0, sbLeftBoundFraction * (sampleFreq / 1.0E6) / (2.0));
                        notesStore[sourceIndex].Add(new XyNote("Outside Left Band Edge", "Left Band Edge", xRange, emptyRange));
                    }
                    else
                    {
                        var validationError = "SpectrumLeftBoundFraction must be greater than 0 and less than SpectrumRightBoundFraction";
                        validation.AddError(this, "SpectrumLeftBoundFraction", ValidationMessageCode.ValueOutOfRange, validationError);
                        throw new ArgumentOutOfRangeException(validationError);
                    }
                }

                if (sbRightBoundFraction != 1)
                {
                    if (sbRightBoundFraction < 1 && sbRightBoundFraction > sbLeftBoundFraction)
                    {
                        Builder.SpectrumRightBoundFraction(sbRightBoundFraction);
                        // With 200 MHz and a right fraction of 0.9 this shades 90 to 100 MHz.
                        var xRange = Numerics.Range<double>.Create(sbRightBoundFraction * (sampleFreq / 1.0E6) / (2.0), sampleFreq / 1.0E6 / (2.0));
                        notesStore[sourceIndex].Add(new XyNote("Outside Right Band Edge", "Right Band Edge", xRange, emptyRange));
                    }
                    else
                    {
                        var validationError = "SpectrumRightBoundFraction must be less than 1 and greater than SpectrumLeftBoundFraction";
                        validation.AddError(this, "SpectrumRightBoundFraction", ValidationMessageCode.ValueOutOfRange, validationError);
                        throw new ArgumentOutOfRangeException(validationError);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes a BigBufferCache through IBufferProvider by forwarding both calls to it.
        /// </summary>
        private class BufferProviderAdaptor : IBufferProvider<double>
        {
            private BigBufferCache<double> bufferCache;

            public BufferProviderAdaptor(BigBufferCache<double> bufferCache)
            {
                this.bufferCache = bufferCache;
            }

            public double[] GetBuffer(int size, bool clean)
            {
                return this.bufferCache.GetBuffer(size, clean);
            }

            public void ReleaseBuffer(double[] buffer)
            {
                this.bufferCache.ReleaseBuffer(buffer);
            }
        }

        /// <summary>
        /// Sort key built by GetWeight, holding two coefficient-and-tone pairs.
        /// </summary>
        private class TwoToneWeight : IComparable
        {
            public static TwoToneWeight Zero => ZeroInstance;

            public TwoToneWeight(int[] weights)
            {
                // Exactly four values are required, which is why GetWeight pads a single pair.
                if (weights.Length != 4)
                {
                    throw new InvalidOperationException("Two tone inter-modulation name has incorrect format");
                }

                this.weights = weights;
            }

            private int[] weights;
            private static readonly TwoToneWeight ZeroInstance = new TwoToneWeight(new int[4]);

            /// <summary>
            /// A zero other ranks this one higher, even when both are zero, and a zero this ranks
            /// lower. Otherwise the values compare from left to right, so [1,1,0,0] ranks below
            /// [2,1,0,0] and [2,1,-1,2] ranks below [2,1,1,2].
            /// </summary>
            public int CompareTo(Object obj)
            {
                var otherWeight = obj as TwoToneWeight;
                if (otherWeight.weights.All(x => x == 0))
                {
                    return 1;
                }

                if (weights.All(x => x == 0))
                {
                    return -1;
                }

                foreach (var idx in Enumerable.Range(0, 4))
                {
                    if (weights[idx] > otherWeight.weights[idx])
                    {
                        return 1;
                    }

                    if (weights[idx] < otherWeight.weights[idx])
                    {
                        return -1;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// A new entry holds the enum default, zero and false until GenerateFFT records a run.
        /// </summary>
        private class PreviousSettingsInfo
        {
            public SignalWindowingMode Window { get; set; }

            public int AveragingIterations { get; set; }

            public bool UseScaledWindowing { get; set; }

            public bool IsDataValid(SignalWindowingMode window, int averagingIterations, bool useScaledWindowing)
            {
                return window == this.Window && averagingIterations == this.AveragingIterations && useScaledWindowing == this.UseScaledWindowing;
            }
        }

        /// <summary>
        /// Allocates window buffers through the large-array helper, which takes a long length.
        /// </summary>
        private class BigWindowCache : DefaultWindowCache
        {
            public override double[] AllocateWindowBuffer(long length)
            {
                return ArrayExtensions.AllocateLargeArray<double>(length);
            }
        }
    }
}

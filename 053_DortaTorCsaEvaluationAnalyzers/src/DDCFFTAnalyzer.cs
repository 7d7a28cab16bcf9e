/*
 * Turns a block of real or interleaved I/Q samples into a power spectrum and publishes the
 * spectrum's distortion figures and per-band results as named parameters. ProcessData runs in a
 * fixed order: it checks and copies the samples, normalizes, windows, runs the FFT and squares
 * magnitudes into resultData, then lets DDCFftAnalysis compute results using band settings and
 * capture metadata. After that it adds the results, then builds band notes and the XY spectrum
 * from the same resultData. sourceIndex, resultData and notes are instance state that one
 * ProcessData call writes and later helpers read, so helpers depend on running inside that call in
 * its order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Analyzers
{
    using DortaTor.Csa.Evaluation.Devices.Parameters;

    using Analysis;
    using Analysis.Enumerations;
    using Data;
    using Data.Analysis;
    using Data.Analysis.Interfaces;
    using Data.Interfaces;
    using Evaluation.Analyzers.Settings;
    using Numerics;
    using Validation;
    using StandardResults = Data.Analysis.StandardResults;

    /// <summary>
    /// Class for performing an analysis using the FFT on data inputted from the DDC FIFO
    /// </summary>
    public class DDCFFTAnalyzer : AnalyzerBase, IFFTAnalyzer
    {
        #region Class Variables

        #region Private Variables

        /// <summary>
        /// Supplies the normalize flag, window type, dBc preference, band calculator and band
        /// preset that each ProcessData call reads.
        /// </summary>
        private readonly DDCFFTSettings settings;

        /// <summary>
        /// Power spectrum from the last ProcessData call, with one value per bin; it is null until
        /// the first call.
        /// </summary>
        private double[] resultData;
        /// <summary>
        /// XY view of resultData with band notes, rebuilt at the end of each ProcessData call.
        /// </summary>
        private IXyAnalysisData xyResultData;
        /// <summary>
        /// Notes for the bands shown in the results; AddCalcBands replaces the list on each call,
        /// and GenerateXyResultData attaches it to the XY data.
        /// </summary>
        private List<IXyNote> notes;
        /// <summary>
        /// Source id from the first data history entry; it stays -1 until ProcessData sets it, and
        /// every parameter added is tagged with it.
        /// </summary>
        private int sourceIndex = -1;

        #endregion

        /// <summary>
        /// Looks up the standard result based on the string name
        /// </summary>
        private static readonly Dictionary<string, StandardResults> ResultLookup = new Dictionary<string, StandardResults>
            {
                {"Harm 2 Power", StandardResults.Harm2Pow},
                {"Harm 2 (Image) Power", StandardResults.Harm2ImagePow},
                {"Harm 3 Power", StandardResults.Harm3Pow},
                {"Harm 3 (Image) Power", StandardResults.Harm3ImagePow},
                {"Harm 4 Power", StandardResults.Harm4Pow},
                {"Harm 4 (Image) Power", StandardResults.Harm4ImagePow},
                {"Harm 5 Power", StandardResults.Harm5Pow},
                {"Harm 5 (Image) Power", StandardResults.Harm5ImagePow},
                {"Harm 6 Power", StandardResults.Harm6Pow},
                {"Harm 6 (Image) Power", StandardResults.Harm6ImagePow},
                {"Harm 2 Frequency", StandardResults.Harm2Freq},
                {"Harm 2 (Image) Frequency", StandardResults.Harm2ImageFreq},
                {"Harm 3 Frequency", StandardResults.Harm3Freq},
                {"Harm 3 (Image) Frequency", StandardResults.Harm3ImageFreq},
                {"Harm 4 Frequency", StandardResults.Harm4Freq},
                {"Harm 4 (Image) Frequency", StandardResults.Harm4ImageFreq},
                {"Harm 5 Frequency", StandardResults.Harm5Freq},
                {"Harm 5 (Image) Frequency", StandardResults.Harm5ImageFreq},
                {"Harm 6 Frequency", StandardResults.Harm6Freq},
                {"Harm 6 (Image) Frequency", StandardResults.Harm6ImageFreq},
                {"DC Frequency", StandardResults.DCFreq},
                {"DC (Image) Frequency", StandardResults.DCImageFreq},
                {"DC Power", StandardResults.DCPow},
                {"DC (Image) Power", StandardResults.DCImagePow},
                {"Worst Other Frequency", StandardResults.WorstOtherFreq},
                {"Worst Other (Image) Frequency", StandardResults.WorstOtherImageFreq},
                {"Worst Other Power", StandardResults.WorstOtherPow},
                {"Worst Other (Image) Power", StandardResults.WorstOtherImagePow},
                {"Fund Frequency", StandardResults.FundFreq},
                {"Fund (Image) Frequency", StandardResults.FundImageFreq},
                {"Fund Power", StandardResults.FundPow},
                {"Fund (Image) Power", StandardResults.FundImagePow},
                {"Fund Bins", StandardResults.FundBins}
            };

        #region Validators

        /// <summary>
        /// Validators for the result parameters
        /// </summary>
        private static VirtualRangeValidator<double> nphValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.NoPrefix, Units.DBFSperHz);
        /// <summary>
        /// These shared validators all cover the full double range with epsilon resolution. They
        /// differ only in the prefix and unit attached to the value they check.
        /// </summary>
        private static VirtualRangeValidator<double> abnValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.NoPrefix, Units.dB);
        private static VirtualRangeValidator<double> snrValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.NoPrefix, Units.dB);
        private static VirtualRangeValidator<double> snrfsValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.NoPrefix, Units.dB);
        private static VirtualRangeValidator<double> noiseValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.NoPrefix, Units.DBFS);
        private static VirtualRangeValidator<double> refFreqValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.Micro, Units.Hz);
        private static VirtualRangeValidator<double> refPowValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.NoPrefix, Units.DBFS);
        private static VirtualRangeValidator<double> refBinsValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.NoPrefix, Units.NoUnits);
        private static VirtualRangeValidator<double> customValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.NoPrefix, Units.dB);
        private static VirtualRangeValidator<double> defFreqValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.Micro, Units.Hz);
        private static VirtualRangeValidator<double> defPowValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.NoPrefix, Units.DBFS);
        private static VirtualRangeValidator<double> freqValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.Micro, Units.Hz);
        private static VirtualRangeValidator<double> countValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.NoPrefix, Units.NoUnits);
        private static VirtualRangeValidator<double> harmFreqValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.Micro, Units.Hz);

        #endregion

        #endregion

        #region Class Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DDCFFTAnalyzer" /> class
        /// with the given settings
        /// </summary>
        /// <param name="settings"> </param>
        public DDCFFTAnalyzer(DDCFFTSettings settings) : base(settings)
        {
            // Kept for use on every ProcessData call, because the settings can be read again on
            // each analysis.
            this.settings = settings;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Gets the analyzed data
        /// </summary>
        /// <returns>
        /// The analyzed data
        /// </returns>
        public double[] GetAnalyzedData()
        {
            // Returns the field itself rather than a copy, so a caller that writes into the array
            // changes the stored spectrum. It returns null before any data has been processed.
            return resultData;
        }

        #endregion

        #region Explicit Interface Implementation

        /// <summary>
        /// Gets the analyzed data as XY
        /// </summary>
        /// <returns>
        /// The analyzed data as XY
        /// </returns>
        IXyAnalysisData ISampleAnalyzer<IXyAnalysisData>.GetAnalyzedData()
        {
            // Built by GenerateXyResultData at the end of ProcessData, so it is null before the
            // first call.
            return xyResultData;
        }

        #endregion

        #region All Analog Analysis

        /// <summary>
        /// Processes the data using the FFT
        /// </summary>
        /// <param name="data">DataReadyEventArgs object with data</param>
        public override void ProcessData(ISampleData data)
        {
            // Checks run before ResetResults, so bad input that throws leaves the earlier results
            // in place.
            data.AssertNotNull("data");
            // The FFT needs a power-of-two count, for example 4096; a count of 3000 throws here
            // before any state changes.
            if (!IsPowerTwo(data.SampleCount))
            {
                throw new ArgumentException("SampleCount must be a power of 2 for FFT");
            }

            // Can throw NotSupportedException when the IsComplex flag disagrees with the data's
            // type (see CheckIfComplex).
            bool isComplex = CheckIfComplex(data);
            ResetResults();
            // Only the first history entry is used, for the source id, resolution and source path.
            var dataHistory = new DataMetaInformation(data.DataHistory.FirstOrDefault());
            // Must be set before any AddParameterToCollection call, because the private wrapper
            // tags each result with this id.
            sourceIndex = dataHistory.SourceId;
            var sampFreq = data.SampleFrequencyHz;
            int sampleSize = data.SampleCount;
            // Complex data is copied interleaved as I,Q pairs, so 4096 complex samples need 8192
            // doubles.
            sampleSize = isComplex ? sampleSize * 2 : sampleSize;
            var inputSamples = new double[sampleSize];
            var distortionCalcMode = StandardCalculations.ABV | StandardCalculations.HDPV | StandardCalculations.SNR | StandardCalculations.SNRFS
                                     | StandardCalculations.SFDR | StandardCalculations.THD | StandardCalculations.SINAD | StandardCalculations.DynamicRange;

            if (isComplex)
            {
                var iqArray = data as IComplexSampleData;
                // The cast cannot return null here, because CheckIfComplex set isComplex only when
                // data implements IComplexSampleData.
                iqArray.CopyToInterleaved(0, inputSamples, 0, sampleSize);
            }
            else
            {
                data.CopyTo(0, inputSamples, 0, sampleSize);
            }

            // Normalizing the data
            if (settings.Normalize)
            {
                // Scales signed codes to full scale; for 16-bit resolution the divisor is 2^15 =
                // 32768, so code 32767 becomes about 0.99997. This runs before windowing, so any
                // mean shift in PerformWindowing uses the scaled values.
                var denominator = 1 / (Math.Pow(2, dataHistory.Resolution - 1));
                for (var ii = 0; ii < inputSamples.Length; ii++)
                {
                    inputSamples[ii] *= denominator;
                }
            }

            // Perform windowing
            PerformWindowing(inputSamples, isComplex);

            // Perform the FFT
            if (isComplex)
            {
                // Both FFT results are treated as interleaved re/im pairs, which the next step
                // relies on.
                resultData = Signal.ComplexFFT(inputSamples);
            }
            else
            {
                // See ComplexFFT above: this result is also read as interleaved re/im pairs.
                resultData = Signal.RealFFT(inputSamples);
            }

            // Get Magnitude Squared
            resultData = MathFunctions.MagSqInterleaved(resultData, resultData.Length / 2);

            // For complex data GenerateNote later subtracts the same half length from bin indices,
            // so this shift and that offset must change together.
            if (isComplex)
            {
                // With 4096 power bins, halfLength is 2048; Ceiling only matters for an odd
                // length.
                var halfLength = Convert.ToInt32(Math.Ceiling(resultData.Length / (decimal)2));
                MathFunctions.Advance<double>(resultData, halfLength);
            }

            // When full-scale power is preferred, harmonic results are not in dBc; HarmAreDbc
            // later picks the unit for per-bin band results.
            var fftAnalysis = new DDCFftAnalysis { HarmAreDbc = !settings.PreferFullScalePower };

            // The calculator must be configured from capture metadata before Analyze receives it.
            var calculator = (settings.GetBandCalculator() as DDCFreqBandCalc);

            // Writes NCO and conversion settings into the calculator read by Analyze below.
            GetCaptureParameters(data, calculator);

            var preset = settings.GetPreset();
            // The bands the preset produces are the ones Analyze fills with bin groups, and
            // AddCalcBands later reports them.
            var calcBands = preset.Preset();

            // Every calculation named in distortionCalcMode must be requested here, because the
            // result lines below read each one with GetResult.
            fftAnalysis.Analyze(resultData, (double)data.SampleFrequencyHz, isComplex, calcBands, calculator, distortionCalcMode);

            // The analysis decides whether ratios are relative to the carrier; this choice sets
            // the unit for the SFDR, THD and SINAD validators, while DynamicRange always uses
            // DBFS.
            var dbUnit = fftAnalysis.IsDbc ? Units.dBc : Units.DBFS;
            var harmDbUnit = fftAnalysis.HarmAreDbc ? Units.dBc : Units.DBFS;

            // Number absolute range
            var number = new VirtualRangeValidator<double>(Double.MinValue, Double.MaxValue, Double.Epsilon, Prefixes.NoPrefix, dbUnit);
            // These local validators depend on the unit chosen for this call, so they cannot be
            // shared static fields like those at class level.
            var ratio = new VirtualRangeValidator<double>(Double.MinValue, Double.MaxValue, Double.Epsilon, Prefixes.NoPrefix, dbUnit);
            var count = new VirtualRangeValidator<double>(Double.MinValue, Double.MaxValue, Double.Epsilon, Prefixes.NoPrefix, dbUnit);
            var ratioDB = new VirtualRangeValidator<double>(Double.MinValue, Double.MaxValue, Double.Epsilon, Prefixes.NoPrefix, Units.DBFS);

            // Add results to Results collection
            AddParameterToCollection(StandardResults.NoisePerHz, fftAnalysis.GetResult(StandardCalculations.HDPV), nphValidator);
            // Each result is stored under its StandardResults name and id with sourceIndex,
            // through the private wrapper.
            AddParameterToCollection(StandardResults.AvgBinNoise, fftAnalysis.GetResult(StandardCalculations.ABV), abnValidator);
            AddParameterToCollection(StandardResults.SNR, fftAnalysis.GetResult(StandardCalculations.SNR), snrValidator);
            AddParameterToCollection(StandardResults.SNRFS, fftAnalysis.GetResult(StandardCalculations.SNRFS), snrfsValidator);
            AddParameterToCollection(StandardResults.SFDR, fftAnalysis.GetResult(StandardCalculations.SFDR), ratio);
            AddParameterToCollection(StandardResults.THD, fftAnalysis.GetResult(StandardCalculations.THD), number);
            AddParameterToCollection(StandardResults.SINAD, fftAnalysis.GetResult(StandardCalculations.SINAD), count);
            AddParameterToCollection(StandardResults.DynamicRange, fftAnalysis.GetResult(StandardCalculations.DynamicRange), ratioDB);

            AddDateTime();
            // sampleSize is the interleaved length, so a complex capture of 4096 samples records
            // 8192 here.
            AddSamples(sampFreq, sampleSize);
            // Also rebuilds notes, which the XY data built next attaches, so this call must come
            // first.
            AddCalcBands(fftAnalysis.CalcBands, dbUnit, harmDbUnit, isComplex);

            // Uses the text after the last dot of the source path, so "a.b.c" gives "c"; a path
            // with no dot is used whole.
            GenerateXyResultData(dataHistory.SourcePath.Split(new[] { '.' }).Last());
            // Runs only after every result and the XY data are in place for this call.
            InitAccessControl();
            OnDataProcessChange();
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Handles multithreaded access when the results need to be generated on demand.
        /// </summary>
        protected override object DoGetAnalyzedData()
        {
            // Gives the plain power array, not the XY form.
            return this.GetAnalyzedData();
        }

        /// <summary>
        /// Checks if an input number is a power of 2
        /// </summary>
        /// <param name="x">The number to be checked</param>
        /// <returns>true means it is a power of 2</returns>
        private bool IsPowerTwo(int x)
        {
            // x & (x - 1) clears the lowest set bit, so only a single-bit value gives zero. For 8
            // (1000) & 7 (0111) the result is 0, which returns true; for 12 (1100) & 11 (1011) it
            // is 1000, which returns false. Zero needs its own check, because 0 & -1 is 0.
            return x != 0 && ((x & (x - 1)) == 0);
        }

        /// <summary>
        /// Adds the calculated bands as parameters to the results collection
        /// </summary>
        /// <param name="calcBands">The calculated bands</param>
        /// <param name="dbUnit">The unit for regular decibels</param>
        /// <param name="harmDbUnit">The unit for harmonic decibels</param>
        /// <param name="isComplex">whether or not the data is complex</param>
        private void AddCalcBands(FrequencyBandList calcBands, Units dbUnit, Units harmDbUnit, bool isComplex)
        {
            // Both name holders are reused across bands and overwritten before each use.
            string name = string.Empty;
            string name2 = string.Empty;
            // A new list on each call, so notes from an earlier capture are not carried over.
            notes = new List<IXyNote>();
            for (int ii = 0; ii < calcBands.Count; ii++)
            {
                FrequencyBand calcBand = calcBands[ii];
                // Bands not marked for display add no note and no parameter.
                if (calcBand.ShowResult)
                {
                    BinGroup group = calcBand.Bins;
                    notes.Add(GenerateNote(calcBand, isComplex));
                    // Only PerBin, RelativeToBandReference and the default case look names up in
                    // ResultLookup. AvgBin and AbsoluteCustom add parameters under a raw name with
                    // no standard id.
                    switch (calcBand.Calc)
                    {
                        case PowerCalculationMode.PerBin:
                            // Per-bin power uses the harmonic unit, so it follows HarmAreDbc
                            // rather than IsDbc.
                            var perBinPowerValidator = new VirtualRangeValidator<double>(Double.MinValue, Double.MaxValue, Double.Epsilon, Prefixes.NoPrefix, harmDbUnit);
                            name2 = calcBand.Name + " Power";
                            AddParameterToCollection(ConvertNameToStandardResults(name2), group.Power, perBinPowerValidator);
                            name = calcBand.Name + " Frequency";
                            // Frequencies are divided from Hz to MHz; for example 30,720,000 Hz is
                            // stored as 30.72.
                            AddParameterToCollection(ConvertNameToStandardResults(name), group.Frequency / 1000000.0, harmFreqValidator);
                            break;
                        case PowerCalculationMode.AvgBin:
                            name2 = calcBand.Name + " Power";
                            // Stored under the band name plus " Power", through the base overload
                            // that takes a plain name.
                            base.AddParameterToCollection(name2, group.Power, noiseValidator, sourceIndex);
                            break;
                        case PowerCalculationMode.RelativeToBandReference:
                            name = calcBand.Name + " Frequency";
                            AddParameterToCollection(ConvertNameToStandardResults(name), group.Frequency / 1000000.0, refFreqValidator);
                            name2 = calcBand.Name + " Power";
                            AddParameterToCollection(ConvertNameToStandardResults(name2), group.Power, refPowValidator);
                            var refBinsName = calcBand.Name + " Bins";
                            // The bin range is inclusive, so LowBin 10 and HighBin 14 give 5 bins.
                            // Only "Fund Bins" has a lookup entry; other band names map to
                            // Unknown.
                            AddParameterToCollection(ConvertNameToStandardResults(refBinsName), group.HighBin - group.LowBin + 1, refBinsValidator);
                            break;
                        case PowerCalculationMode.AbsoluteCustom:
                            // The band name itself is the parameter name, with no suffix.
                            base.AddParameterToCollection(calcBand.Name, group.Power, customValidator, sourceIndex);
                            break;
                        default:
                            name = calcBand.Name + " Frequency";
                            // A band whose name plus suffix is not in ResultLookup is still added,
                            // but as StandardResults.Unknown.
                            AddParameterToCollection(ConvertNameToStandardResults(name), group.Frequency / 1000000.0, defFreqValidator);
                            name2 = calcBand.Name + " Power";
                            AddParameterToCollection(ConvertNameToStandardResults(name2), group.Power, defPowValidator);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the name of the result to a standard results
        /// </summary>
        /// <param name="name">The name to be converted</param>
        /// <returns>The standard results </returns>
        private StandardResults ConvertNameToStandardResults(string name)
        {
            StandardResults results;
            // For example, "Harm 3" + " Power" gives "Harm 3 Power" and maps to Harm3Pow. A name
            // not in the table, such as "Spur Power", gives Unknown rather than throwing.
            return ResultLookup.TryGetValue(name, out results) ? results : StandardResults.Unknown;
        }

        /// <summary>
        /// Adds the sample size and sample frequency to results collection
        /// </summary>
        /// <param name="sampFreq">The frequency the data is sampled at</param>
        /// <param name="sampSize">The size of the sample that was inputed.</param>
        private void AddSamples(decimal sampFreq, int sampSize)
        {
            // The decimal rate in Hz is stored in MHz; for example 245,760,000 becomes 245.76.
            // GenerateNote reads this stored value back to work out bin width.
            AddParameterToCollection(StandardResults.SampleFreq, (double)sampFreq / 1000000.0, freqValidator);
            AddParameterToCollection(StandardResults.Samples, sampSize, countValidator);
        }

        private void AddParameterToCollection(StandardResults result, double data, VirtualRangeValidator<double> validator)
        {
            // Adds the result's name, unique id and the current sourceIndex, so that id must be
            // set before this is called.
            base.AddParameterToCollection(result.Name, result.UniqueId, data, validator, sourceIndex);
        }

        private void PerformWindowing(double[] inputSamples, bool isComplex)
        {
            // For complex data this is the interleaved length, passed with isComplex to
            // ApplyWindow.
            var length = inputSamples.Length;
            var winType = settings.Window;
            if (winType == SignalWindowingMode.Noflattop)
            {
                // Data must be mean shifted to keep low frequency content intact when using this window.
                double avgData = 0;
                for (int iInn = 0; iInn < inputSamples.Length; iInn++)
                {
                    avgData += inputSamples[iInn];
                }

                avgData = avgData / inputSamples.Length;
                for (int iInn = 0; iInn < inputSamples.Length; iInn++)
                {
                    inputSamples[iInn] -= avgData;
                }
            }

            // Any mode other than None is applied to the array in place, and Noflattop is applied
            // after its mean shift.
            if (winType != SignalWindowingMode.None)
            {
                Signal.ApplyWindow(inputSamples, isComplex, length, winType);
            }
        }

        /// <summary>
        /// Checks if the DataReadyEventArgs is complex
        /// </summary>
        /// <param name="data">The DataReadyEventArgs</param>
        /// <returns>True if the data is complex</returns>
        private bool CheckIfComplex(ISampleData data)
        {
            // The result depends only on whether data implements IComplexSampleData. Data that
            // implements it but has IsComplex set to false is still handled as complex.
            var isComplex = false;

            var castIqData = data as IComplexSampleData;

            if (data is IComplexSampleData)
            {
                isComplex = true;
            }

            // Rejects data that claims to be complex but offers no interleaved I/Q copy.
            if (castIqData == null && data.IsComplex)
            {
                throw new NotSupportedException("data.IsComplex == true does not agree with data not cast as IComplexSampleData.");
            }

            return isComplex;
        }

        private void GetCaptureParameters(ISampleData data, DDCFreqBandCalc freqBandCalc)
        {
            // Only the first history entry is read, the same one ProcessData uses for the source
            // id.
            var parameters = data.DataHistory.FirstOrDefault();
            var metaInfoNames = parameters.MetaInfoNames;

            bool isComplexToRealConversionEnabled;
            // A setting changes only when the name is listed and its value can be read as the
            // expected type; otherwise the calculator keeps its current value.
            if (metaInfoNames.Contains("IsComplexToRealConversionEnabled") &&
                parameters.TryGetMetaInfo("IsComplexToRealConversionEnabled", out isComplexToRealConversionEnabled))
            {
                freqBandCalc.IsComplexToReal = isComplexToRealConversionEnabled;
            }

            double ncoFrequency;
            // Only a value that can be read as a double replaces the NCO frequency.
            if (metaInfoNames.Contains("NcoFrequency") && parameters.TryGetMetaInfo("NcoFrequency", out ncoFrequency))
            {
                freqBandCalc.NcoFrequency = ncoFrequency;
            }

            bool isNcoEnabled;
            // The "IsDDCOn" entry sets the calculator's IsNcoEnabled flag.
            if (metaInfoNames.Contains("IsDDCOn") && parameters.TryGetMetaInfo("IsDDCOn", out isNcoEnabled))
            {
                freqBandCalc.IsNcoEnabled = isNcoEnabled;
            }
        }

        /// <summary>
        /// Generates the XY result data
        /// </summary>
        /// <param name="name">Name of the parameter</param>
        private void GenerateXyResultData(string name)
        {
            // The x values are bin indices 0 to length minus 1, not frequencies. The y values are
            // the resultData array itself.
            xyResultData = new XyAnalysisData(
                name,
                "Frequency Bin",
                "Amplitude",
                Enumerable.Range(0, resultData.Length).Select(bin => (double)bin),
                resultData,
                notes);
        }

        /// <summary>
        /// Generates the notes for the XY result data
        /// </summary>
        private IXyNote GenerateNote(FrequencyBand calc_band, bool isComplex)
        {
            // Bin width in MHz: the SampleFreq result was stored in MHz by AddSamples, so this
            // relies on AddSamples running before AddCalcBands. Example: 100 MHz sample rate with
            // 4096 complex power bins gives 100 / 2 / 2048, about 0.0244 MHz per bin, while 4096
            // real power bins span only up to half the rate, giving 100 / 2 / 4096. FirstOrDefault
            // returns null if SampleFreq was never added, which would throw here.
            double binWidth = (double)ResultsCollection.FirstOrDefault(r => r.UniqueId.EndsWith(StandardResults.SampleFreq.UniqueId)).Data / 2 / (isComplex ? resultData.Length / 2 : resultData.Length);
            // The band's bin range is turned into a frequency span in MHz, and its power becomes a
            // zero-height y range.
            var group = calc_band.Bins;

            if (!isComplex)
            {
                // For real data bin 0 is the lowest frequency, so LowBin 100 at 0.0122 MHz per bin
                // starts at about 1.22 MHz.
                return new XyNote(calc_band.Name, string.Empty, Range<double>.Create(group.LowBin * binWidth, group.HighBin * binWidth), Range<double>.Create(group.Power, group.Power));
            }

            var complexOffset = resultData.Length / 2;
            // Complex bins are shifted back by half the length so the middle bin reads as zero.
            // With 4096 bins, bin 2148 maps to (2148 - 2048) × binWidth, which is positive; bins
            // below 2048 give negative frequencies.
            return new XyNote(calc_band.Name, string.Empty, Range<double>.Create((group.LowBin - complexOffset) * binWidth, (group.HighBin - complexOffset) * binWidth), Range<double>.Create(group.Power, group.Power));
        }

        #endregion Helper Functions
    }
}

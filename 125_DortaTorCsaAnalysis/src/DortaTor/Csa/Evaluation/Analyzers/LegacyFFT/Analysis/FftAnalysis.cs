namespace DortaTor.Csa.Evaluation.Analyzers.LegacyFFT.Analysis
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Analysis;

    using DortaTor.Csa.Analysis.Enumerations;
    using DortaTor.Csa.Analysis.Results;
    using DortaTor.Csa.Numerics;

    /// <summary>
    /// The FFT Analysis object holds all necessary information for doing an FFT analysis.
    /// </summary>
    public class FftAnalysis
    {
        /// <summary>
        /// Spur bin offset.
        /// </summary>
        private static readonly int SfdrBinLeakage = 3;

        /// <summary>
        /// Holds one value per standard calculation in dB. It is filled only at the end of a
        /// successful Analyze, and Dictionary.Add throws if a key is already present.
        /// </summary>
        private readonly Dictionary<StandardCalculations, double> resultLookup =
            new Dictionary<StandardCalculations, double>();

        /// <summary>
        /// The frequency bands calculated during the analysis.
        /// </summary>
        private FrequencyBandList calcBands;

        /// <summary>
        /// The average bin noise calculated from a full FFT spectrum.
        /// </summary>
        private double avgBinNoise;

        /// <summary>
        /// A variable to store whether or not harmonics should be reported in dBc.
        /// </summary>
        private bool harmAreDbc;

        /// <summary>
        /// Specifies whether the FFT analysis contained any band objects to define harmonics.
        /// </summary>
        private bool hasHarmonics;

        /// <summary>
        /// A flag to specify whether the input signal is complex or real.
        /// </summary>
        private int complex;

        /// <summary>
        /// A flag used to determine whether or not dBc signal power is used for the SNR calculation.
        /// </summary>
        private bool isDbc;

        /// <summary>
        /// Initializes a new instance of the <see cref="FftAnalysis"/> class.
        /// </summary>
        public FftAnalysis()
        {
        }

        /// <summary>
        /// Gets a value indicating whether the FFT analysis contained any band objects to define harmonics.
        /// </summary>
        public bool HasHarmonics => hasHarmonics;

        /// <summary>
        /// Gets or sets a value indicating whether to report the results as dBc (harmonics relative to the fundamental).
        /// </summary>
        public bool HarmAreDbc
        {
            // The caller must set this before Analyze runs. Analyze reads it when deciding whether
            // harmonic band powers are divided by the reference power.
            get => this.harmAreDbc;
            set => this.harmAreDbc = value;
        }

        /// <summary>
        /// Gets a value indicating whether the results are in dBc (harmonics relative to the fundamental).
        /// </summary>
        public bool IsDbc => isDbc;

        /// <summary>
        /// Gets the calculated frequency bands.
        /// </summary>
        public FrequencyBandList CalcBands => calcBands;

        /// <summary>
        /// Run the FFT analysis requested.
        /// </summary>
        /// <param name="fftData">
        /// The x values.
        /// </param>
        /// <param name="fs">
        /// The fs.
        /// </param>
        /// <param name="isComplex">
        /// True if the input signal being analyzed is complex.
        /// </param>
        /// <param name="userBands">
        /// Array of user-specified bands to analyze
        /// </param>
        /// <param name="freqBandCalculator">
        /// Calculator that can <see langword="refine"/> the provided <paramref name="userBands"/> and expand them into more detailed bands.
        /// </param>
        /// <param name="stdCalc">
        /// requested standard calculations
        /// </param>
        /// <returns>
        /// True if the analysis completed successfully, false otherwise
        /// </returns>
        public bool Analyze(
            double[] fftData,
            double fs,
            bool isComplex,
            FrequencyBandList userBands,
            FrequencyBandCalculator freqBandCalculator,
            StandardCalculations stdCalc)
        {
            // An empty or missing spectrum stops the analysis before any state is touched. The
            // result lookup stays empty, so GetResult throws for every key.
            if (fftData == null || fftData.Length == 0)
            {
                return false;
            }

            // Create a variable list to store frequency band variables
            var varFreq = new ExpressionEvaluator();

            // Every figure starts at zero, so a calculation not requested in stdCalc is still
            // stored as 0.0 rather than left out of the lookup.
            var displayNsd = 0.0;
            var calcNsd = 0.0;
            var snrFs = 0.0;
            var sinad = 0.0;
            var thd = 0.0;
            var sfdr = 0.0;
            var dynRange = 0.0;
            // The helper methods take the complex flag as an int, so it is stored as 0 or 1 and
            // reused by every bin and frequency conversion below.
            this.complex = Convert.ToInt32(isComplex);

            // Band expressions are written in MHz, so fs is scaled by the same "1M" unit that
            // every frequency in this class is multiplied or divided by.
            varFreq.Variables.Add("fs", fs / "1M".ToFrequency());

            // set the display range
            var displayStart = RaldarenAnalysis.LimitBin(this.complex, 0, fftData.Length);

            // Passing the full length as the requested bin lets LimitBin clamp the upper display
            // edge to the valid range for real or complex data.
            var displayStop = RaldarenAnalysis.LimitBin(this.complex, fftData.Length, fftData.Length);

            // Determine the dc bin - work around none linear frequency domains (aka Audio Mode)
            var dcBin = RaldarenAnalysis.FrequencyToBin(this.complex, 0, fftData.Length, fs);

            // Convert the display range boundaries to frequencies
            RaldarenAnalysis.BinToFrequency(this.complex, displayStart, fftData.Length, fs);

            // Neither BinToFrequency result is kept. The display range is used only as bin numbers
            // from here on.
            RaldarenAnalysis.BinToFrequency(this.complex, displayStop, fftData.Length, fs);

            // Pre-configuration may add to, drop or reshape the user bands before any bins are
            // found. Only its output is expanded into calcBands.
            var preConfiguredBands = freqBandCalculator.PreConfigureBandList(userBands, fftData, fs, isComplex);
            // calcBands is rebuilt on every run, because GetBinGroups appends to it and later
            // steps index it in step with bgAll.
            this.calcBands = new FrequencyBandList();
            // With no pre-configured bands, this two-element array of default groups is what the
            // noise and power steps receive.
            var bgAll = new BinGroup[2];
            if (preConfiguredBands.Count > 0)
            {
                // GetBinGroups fills calcBands. It must run before PostConfigureBandList and
                // AddPreConfiguredToList, which both read that list.
                this.GetBinGroups(
                    preConfiguredBands,
                    varFreq,
                    fs,
                    dcBin,
                    fftData,
                    displayStart,
                    displayStop,
                    freqBandCalculator);

                // Run user-defined analysis
                this.calcBands = freqBandCalculator.PostConfigureBandList(this.calcBands, fftData, fs, isComplex);

                // Find all of the "user defined" signal bands and add them to the spur band
                bgAll = this.AddPreConfiguredToList(varFreq, isComplex, fftData.Length, fs, dcBin, fftData);
                // An empty result is replaced with a single default group, so the noise step never
                // receives a zero-length array.
                if (bgAll.Length == 0)
                {
                    // If we found none, add the default ref sig
                    bgAll = new BinGroup[1];
                }
            }

            // determine the system noise
            var noiseCalc = this.CalculateNoiseCalc(fftData, displayStart, displayStop, bgAll);

            // All other calculations
            calcNsd = this.avgBinNoise * fftData.Length / fs;

            // CalculateRefPower increments this once for each Reference band. The count then
            // decides whether results are relative to the signal.
            var refCount = 0;

            // Caclulate ref power, or signal power as we go along
            var refPower = this.CalculateRefPower(ref refCount, fftData, bgAll);

            // determine if dbc should be used for the calculations
            this.isDbc = refCount > 0;
            // With no Reference band, a unity reference makes the SNR, SINAD and SFDR ratios
            // relative to full scale instead of to the signal.
            if (!this.isDbc)
            {
                // Use a unity reference if no signal bin was found
                refPower = 1;
            }

            // Calculate the powers of each of the spur bands
            this.CalculatePower(fftData, bgAll, varFreq);

            // Calculate according to the FFT standard for calculations
            if ((stdCalc & StandardCalculations.Snr) != 0)
            {
                // SNR divides the noise by the signal reference. The local is named displayNsd,
                // but it holds SNR and is stored under the Snr key.
                displayNsd = RaldarenAnalysis.NcSNR(ref noiseCalc, refPower);
                displayNsd = MathFunctions.DBSq(displayNsd);
            }

            // SNRFS is the same noise ratio taken against a fixed reference of 1.0, so it never
            // depends on whether a signal was found.
            if ((stdCalc & StandardCalculations.SnrFs) != 0)
            {
                snrFs = RaldarenAnalysis.NcSNR(ref noiseCalc, 1.0);
                snrFs = MathFunctions.DBSq(snrFs);
            }

            // Always calculate SFDR - Needed for DYN RANGE
            sfdr = this.CalculateSFDR(stdCalc, fftData, displayStart, displayStop, refPower);

            // Always calculate dyn range
            dynRange = this.CalculateDynamicRange();

            // Collect the harmonic bands
            var freqBands = this.CalcBands.Where(band => band.Calc == PowerCalculationMode.Harmonic).ToArray();
            // THD and SINAD are computed only when at least one Harmonic band exists. Otherwise
            // they stay at 0.0.
            this.hasHarmonics = freqBands.Any();
            if (this.hasHarmonics && (stdCalc & StandardCalculations.Sinad) != 0)
            {
                // This THD is still linear and uses the harmonic powers before any dBc scaling.
                // SINAD needs both of those conditions, so it must come before the dBc loop.
                thd = RaldarenAnalysis.THD(freqBands.Select(band => band.Bins).ToArray(), freqBands.Length);
                sinad = RaldarenAnalysis.NcSINAD(ref noiseCalc, refPower, thd);
                sinad = MathFunctions.DBSq(sinad);
            }

            // Marker levels are taken in dB from the raw band power before any reference division.
            // Markers therefore show absolute levels even in dBc mode.
            for (var j = 0; j < this.calcBands.Count; j++)
            {
                // Set the marker before dbc (or not) has been applied
                this.calcBands[j].MarkerLevel = MathFunctions.DBSq(bgAll[j].Power);
            }

            // In dBc mode, each harmonic power is divided by the reference power. Example: a
            // harmonic of 0.001 against a reference of 0.5 becomes 0.002, which is about -27 dB
            // after DBSq.
            if (this.harmAreDbc)
            {
                for (var j = 0; j < this.calcBands.Count; j++)
                {
                    if (this.calcBands[j].Calc == PowerCalculationMode.Harmonic)
                    {
                        bgAll[j].Power /= refPower;
                        this.calcBands[j].Bins = bgAll[j];
                    }
                }
            }

            // This THD is recomputed after the dBc step, so the reported THD follows the
            // HarmAreDbc setting while the SINAD above does not.
            if (this.hasHarmonics && (stdCalc & StandardCalculations.Thd) != 0)
            {
                thd = RaldarenAnalysis.THD(freqBands.Select(band => band.Bins).ToArray(), freqBands.Length);
                thd = MathFunctions.DBSq(thd);
            }

            // From here on every band power is in dB. Any step that needs linear powers must come
            // before this loop.
            for (var j = 0; j < this.calcBands.Count; j++)
            {
                // Convert display powers to db for plotting specify all of the statistics
                bgAll[j].Power = MathFunctions.DBSq(bgAll[j].Power);
                this.calcBands[j].Bins = bgAll[j];
            }

            // The field is overwritten in place, so avgBinNoise is in dB after this line and is no
            // longer a linear value.
            this.avgBinNoise = MathFunctions.DBSq(this.avgBinNoise);
            calcNsd = MathFunctions.DBSq(calcNsd);

            // Save the results now into the dictionary so they can be retrieved later
            this.resultLookup.Clear();
            this.resultLookup.Add(StandardCalculations.Nsd, this.avgBinNoise);
            this.resultLookup.Add(StandardCalculations.NoiseSpectralDensity, calcNsd);
            this.resultLookup.Add(StandardCalculations.Snr, displayNsd);
            this.resultLookup.Add(StandardCalculations.SnrFs, snrFs);
            this.resultLookup.Add(StandardCalculations.Sfdr, sfdr);
            this.resultLookup.Add(StandardCalculations.Thd, thd);
            this.resultLookup.Add(StandardCalculations.Sinad, sinad);
            this.resultLookup.Add(StandardCalculations.DynamicRange, dynRange);

            // Reaching this point means every key has been added to the lookup, so GetResult
            // succeeds for all of them.
            return true;
        }

        /// <summary>
        /// Retrieves the specified result from the FFT analysis.
        /// </summary>
        /// <param name="resultName">
        /// The result's name
        /// </param>
        /// <returns>
        /// Intended result from the current, completed analysis
        /// </returns>
        /// <exception cref="KeyNotFoundException">
        /// If the result was not available from the completed analysis
        /// </exception>
        public double GetResult(StandardCalculations resultName)
        {
            // Results exist only after a successful Analyze, so a call made before one, or after
            // one that returned false, throws.
            if (this.resultLookup.ContainsKey(resultName))
            {
                return this.resultLookup[resultName];
            }

            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Identifies all of the frequency bands in terms of bins to enable a power calculation.
        /// </summary>
        /// <param name="configBands">
        /// The user-specified list of bands to calculate
        /// </param>
        /// <param name="expressionEval">
        /// An expression evaluator used to refine user-specified expressions in a list of variables
        /// </param>
        /// <param name="fs">
        /// The sample frequency used for the input signal
        /// </param>
        /// <param name="dc_bin">
        /// The dcbin value (accounting for none-linear frequency scales)
        /// </param>
        /// <param name="fftData">
        /// The fftData value
        /// </param>
        /// <param name="start_bin">
        /// The start boundary bin for this bin set
        /// </param>
        /// <param name="end_bin">
        /// The end boundary bin for this bin set
        /// </param>
        /// <param name="freqBandCalculator">
        /// The frequency band calculator.
        /// </param>
        private void GetBinGroups(
            FrequencyBandList configBands,
            ExpressionEvaluator expressionEval,
            double fs,
            int dc_bin,
            double[] fftData,
            int start_bin,
            int end_bin,
            FrequencyBandCalculator freqBandCalculator)
        {
            // The bin offset from the single-sideband setting is computed for each band. It is
            // relative to dcBin when given in frequency units.
            var bin = 0;

            // This starts as a one-element array. FindAdjustedFreq receives it as the set of
            // groups to exclude while searching for a peak.
            BinGroup[] bgAll = new BinGroup[1];

            // Go through all frequency bands that need to be calculated
            var binGroups = new List<BinGroup>();
            // Bands are handled in list order. A band's Variable becomes available to the
            // expressions of the bands that follow it, but not to those before it.
            for (var i = 0; i < configBands.Count; i++)
            {
                // Cloned band objects to be manipulated
                var srcBand = (FrequencyBand)configBands[i].Clone();

                // Expand variables in the band's SSB
                var ssb = expressionEval.Evaluate(srcBand.SingleSideBand);

                // Convert the SSB to a bin number
                if (srcBand.SingleSideBandUnits == SingleSideBandUnits.Bins)
                {
                    // A value in bins is used directly as the half-width. A value in frequency
                    // units is converted to bins and then offset by the DC bin.
                    bin = Convert.ToInt32(ssb);
                }
                else
                {
                    bin = RaldarenAnalysis.FrequencyToBin(this.complex, ssb * "1M".ToFrequency(), fftData.Length, fs)
                          - dc_bin;
                }

                // Expand the bands for comprehensive analysis reporting and refine SSB and frequency values where necessary;
                // e.g., use the maximum, or next-max method to refine the provided frequency estimate
                double frequency;
                switch (srcBand.Method)
                {
                    // MaxPower passes zero excluded groups, so the search covers the whole display
                    // range and returns its largest peak.
                    case LocateMethod.MaxPower:
                        frequency = this.FindAdjustedFreq(
                            srcBand,
                            fftData,
                            fftData.Length,
                            this.complex,
                            bin,
                            fs,
                            start_bin,
                            end_bin,
                            bgAll,
                            0,
                            freqBandCalculator);

                        break;
                    // NextMaxPower excludes every group found so far, so it picks the largest peak
                    // outside the bands already placed.
                    case LocateMethod.NextMaxPower:
                        frequency = this.FindAdjustedFreq(
                            srcBand,
                            fftData,
                            fftData.Length,
                            this.complex,
                            bin,
                            fs,
                            start_bin,
                            end_bin,
                            bgAll,
                            bgAll.Length,
                            freqBandCalculator);

                        break;
                    default:
                        // Any other method takes the frequency from the band's expression, given
                        // in MHz, and converts it to Hz.
                        frequency = expressionEval.Evaluate(srcBand.Frequency) * "1M".ToFrequency();
                        frequency = AdjustFreq(srcBand, frequency, fs, complex, freqBandCalculator);

                        break;
                }

                // The band is rewritten to a fixed frequency in MHz. The bands expanded from it
                // then carry the located value instead of repeating the search.
                srcBand.Method = LocateMethod.Frequency;
                srcBand.Frequency = Convert.ToString(frequency / "1M".ToFrequency());
                srcBand.SingleSideBand = Convert.ToString(ssb);

                if (!srcBand.Variable.Equals(string.Empty))
                {
                    // The located frequency is stored in MHz under the band's variable name. Add
                    // throws if the same name was already defined.
                    expressionEval.Variables.Add(srcBand.Variable, frequency / "1M".ToFrequency());
                }

                IEnumerable<FrequencyBand> bands;
                // Bands excluded from frequency calculation are kept as a single band. All other
                // bands may be expanded into several bands by the calculator.
                if (srcBand.IsExcludedFromFreqCalc)
                {
                    bands = new List<FrequencyBand>(1) { srcBand };
                }
                else
                {
                    bands = freqBandCalculator.ConfigureBand(srcBand, fs, this.complex != 0);
                }

                foreach (var band in bands)
                {
                    ssb = expressionEval.Evaluate(band.SingleSideBand);

                    // Convert the SSB to a bin number
                    if (band.SingleSideBandUnits == SingleSideBandUnits.Bins)
                    {
                        bin = Convert.ToInt32(ssb);
                    }
                    else
                    {
                        bin = (RaldarenAnalysis.FrequencyToBin(
                                   this.complex,
                                   ssb * "1M".ToFrequency(),
                                   fftData.Length,
                                   fs) - dc_bin);
                    }

                    // Each band is added to calcBands in the same order its bin group is added to
                    // binGroups, and later code relies on matching indices.
                    this.calcBands.Add(band);

                    // Alias frequency for the bin group, if necessary, due to SSB exceeding the Nyquist rate
                    var aliasedFrequency = RaldarenAnalysis.AliasFrequency(
                        this.complex,
                        Convert.ToDouble(band.Frequency) * "1M".ToFrequency(),
                        fs);

                    // Each group is centred on the aliased frequency, so a band above Nyquist
                    // folds onto the bin where its energy actually appears.
                    binGroups.Add(RaldarenAnalysis.FrequencyBins(fftData, fftData.Length, this.complex, bin, fs, aliasedFrequency));
                }

                if (binGroups.Count > 0)
                {
                    // The exclusion set for the next NextMaxPower search is updated after each
                    // source band, using every group found so far.
                    bgAll = binGroups.ToArray();
                }
            }
        }

        /// <summary>
        /// Locates the ideal peak in the spectrum and uses it to refine the specified frequency band's frequency for
        /// more targeted analysis;
        /// e.g., the maximum power, the signal's peak, or the next-maximum power within the specified range.
        /// </summary>
        /// <param name="calcBand">
        /// The frequency band to be refined
        /// </param>
        /// <param name="fftData">
        /// The FFT data points
        /// </param>
        /// <param name="length">
        /// The number of points in the FFT spectrum
        /// </param>
        /// <param name="isComplex">
        /// Whether the measurement is complex
        /// </param>
        /// <param name="binLeakage">
        /// The maximum signal leakage determined from the analysis window being used
        /// </param>
        /// <param name="fs">
        /// The sampling frequency
        /// </param>
        /// <param name="startBin">
        /// The initial discrete bin where the analysis starts
        /// </param>
        /// <param name="stopBin">
        /// The last discrete bin where the analysis ends
        /// </param>
        /// <param name="bgAll">
        /// All BinGroups of interest (calculated or retrieved from the analyzer)
        /// </param>
        /// <param name="bgAllSize">
        /// The size of the above BinGroup array
        /// </param>
        /// <param name="freqBandCalculator">
        /// The frequency Band Calculator.
        /// </param>
        /// <returns>
        /// The new optimal signal frequency
        /// </returns>
        private double FindAdjustedFreq(
            FrequencyBand calcBand,
            double[] fftData,
            int length,
            int isComplex,
            int binLeakage,
            double fs,
            int startBin,
            int stopBin,
            BinGroup[] bgAll,
            int bgAllSize,
            FrequencyBandCalculator freqBandCalculator)
        {
            // The strongest bins outside the excluded groups, within the start and stop bins, give
            // the first estimate of the frequency.
            var binGroup = RaldarenAnalysis.WorstOtherBins(
                fftData,
                length,
                isComplex,
                binLeakage,
                fs,
                startBin,
                stopBin,
                bgAll,
                bgAllSize);

            // return the adjusted freq (in Hz)
            return AdjustFreq(calcBand, binGroup.Frequency, fs, isComplex, freqBandCalculator);
        }

        /// <summary>
        /// Locates the ideal peak in the spectrum and uses it to adjust the frequency band's frequency for
        /// more targeted analysis;
        /// e.g., the maximum power, the signal's peak, or the next-maximum power within the specified range.
        /// </summary>
        /// <param name="calcBand">
        /// The frequency band to be refined
        /// </param>
        /// <param name="f">
        /// The discrete frequency bin to be adjusted
        /// </param>
        /// <param name="fs">
        /// The sampling frequency
        /// </param>
        /// <param name="isComplex">
        /// The is Complex.
        /// </param>
        /// <param name="freqBandCalculator">
        /// Calculator that can <see langword="refine"/> the provided <paramref name="calcBand"/>'s Frequency and expand them into more detailed bands.
        /// </param>
        /// <returns>
        /// The new optimal signal frequency
        /// </returns>
        private static double AdjustFreq(
            FrequencyBand calcBand,
            double f,
            double fs,
            int isComplex,
            FrequencyBandCalculator freqBandCalculator)
        {
            // see if we need to refine the initilal estimate with the band calculator
            if (!calcBand.IsExcludedFromFreqCalc && calcBand.DoAdjustFoundFrequency)
            {
                // The calculator may refine only bands that take part in frequency calculation and
                // ask for the adjustment. All other bands keep the found frequency.
                f = freqBandCalculator.AdjustFoundFrequency(f, fs, isComplex != 0);
            }

            return f;
        }

        /// <summary>
        /// Returns the group of FFT bins corresponding to the frequency specified in a frequency bandlist
        /// </summary>
        /// <param name="expressionEval">
        /// The expression Eval.
        /// </param>
        /// <param name="isComplex">
        /// The is Complex.
        /// </param>
        /// <param name="num_samples">
        /// The num Samples.
        /// </param>
        /// <param name="fs">
        /// The fs.
        /// </param>
        /// <param name="dc_bin">
        /// The dc Bin.
        /// </param>
        /// <param name="fftData">
        /// The fft Data.
        /// </param>
        /// <returns>
        /// The <see cref="T:BinGroup[]"/>.
        /// </returns>
        private BinGroup[] AddPreConfiguredToList(
            ExpressionEvaluator expressionEval,
            bool isComplex,
            int num_samples,
            double fs,
            int dc_bin,
            double[] fftData)
        {
            var binGroups = new List<BinGroup>();
            var bin = 0;
            // This local shadows the field with the same value taken from isComplex.
            var complex = Convert.ToInt32(isComplex);

            // Bin groups are rebuilt from calcBands after post-configuration, so they reflect any
            // bands that PostConfigureBandList changed or added.
            foreach (var band in this.calcBands)
            {
                var ssb = expressionEval.Evaluate(band.SingleSideBand);
                if (band.SingleSideBandUnits == SingleSideBandUnits.Bins)
                {
                    bin = Convert.ToInt32(ssb);
                }
                else
                {
                    bin = RaldarenAnalysis.FrequencyToBin(complex, ssb * "1M".ToFrequency(), num_samples, fs) - dc_bin;
                }

                // Alias frequency for the bin group, if necessary, due to SSB exceeding the Nyquist rate
                var aliasedFrequency = RaldarenAnalysis.AliasFrequency(
                    complex,
                    Convert.ToDouble(band.Frequency) * "1M".ToFrequency(),
                    fs);

                // The group is stored on the band and also returned in the array. Both keep
                // calcBands order.
                band.Bins = RaldarenAnalysis.FrequencyBins(fftData, num_samples, complex, bin, fs, aliasedFrequency);

                binGroups.Add(band.Bins);
            }

            return binGroups.ToArray();
        }

        /// <summary>
        /// Calculate the noise based off of all bands in the band list
        /// </summary>
        /// <param name="fftData">
        /// The fft Data.
        /// </param>
        /// <param name="start_bin">
        /// The start Bin.
        /// </param>
        /// <param name="end_bin">
        /// The end Bin.
        /// </param>
        /// <param name="bg_all">
        /// The bg All.
        /// </param>
        /// <returns>
        /// The <see cref="NoiseCalc"/>.
        /// </returns>
        private NoiseCalc CalculateNoiseCalc(
            double[] fftData, int start_bin, int end_bin, BinGroup[] bg_all)
        {
            // The first pass excludes only the Remove bands. It is used just for the count of bins
            // that make up the total noise.
            var remBins = this.calcBands.Where(band => band.Calc == PowerCalculationMode.Remove)
                .Select(band => band.Bins).ToArray();

            var noiseCalc = RaldarenAnalysis.CalculateNoise(fftData, start_bin, end_bin, remBins, remBins.Length);
            var numNoiseBins = noiseCalc.NumNoiseBins;

            var noiseBins = this.calcBands.Where(
                    band => band.Calc == PowerCalculationMode.Reference || band.Calc == PowerCalculationMode.Harmonic
                            || band.Calc == PowerCalculationMode.SpurExclude
                            || band.Calc == PowerCalculationMode.Remove).Select(band => band.Bins)
                .ToArray();

            // The second pass also excludes signal, harmonic and excluded-spur bands, giving an
            // average bin noise taken from bins that carry no tones.
            noiseCalc = RaldarenAnalysis.CalculateNoise(fftData, start_bin, end_bin, noiseBins, noiseBins.Length);

            this.avgBinNoise = noiseCalc.AvgBinNoise;
            noiseCalc.NumNoiseBins = numNoiseBins;
            // Total noise is the first pass's bin count multiplied by the second pass's clean
            // average. Example: 1000 bins at an average of 1e-9 gives 1e-6.
            noiseCalc.NoisePower = noiseCalc.NumNoiseBins * noiseCalc.AvgBinNoise;

            return noiseCalc;
        }

        /// <summary>
        /// Calculates the ref power.  Make sure start and end bins don't bleed into adjacent frequency bands.
        /// </summary>
        /// <param name="ref_count">
        /// The ref count.
        /// </param>
        /// <param name="fftData">
        /// The fft Data.
        /// </param>
        /// <param name="bg_all">
        /// The bg All.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        private double CalculateRefPower(ref int ref_count, double[] fftData, BinGroup[] bg_all)
        {
            var refPower = 0.0;

            for (var i = 0; i < this.calcBands.Count; i++)
            {
                // Only Reference bands add to the signal power. Their noise-corrected power is
                // written back to both bg_all and the band.
                if (this.calcBands[i].Calc == PowerCalculationMode.Reference)
                {
                    var bins = bg_all[i];
                    RaldarenAnalysis.Power(fftData, ref bins, this.avgBinNoise);

                    bg_all[i] = bins;
                    this.calcBands[i].Bins = bins;
                    refPower += bg_all[i].Power;
                    ref_count++;
                }
            }

            // The summed power is averaged over the number of Reference bands. For
            // example, two Reference bands of 0.4 and 0.6 give a reference of 0.5.
            refPower /= ref_count;

            return refPower;
        }

        /// <summary>
        /// Calculates the power of each frequency bin
        /// </summary>
        /// <param name="fftData">
        /// The fft Data.
        /// </param>
        /// <param name="bg_all">
        /// The bg All.
        /// </param>
        /// <param name="expressionEval">
        /// The expression Eval.
        /// </param>
        private void CalculatePower(double[] fftData, BinGroup[] bg_all, ExpressionEvaluator expressionEval)
        {
            BinGroup bins;
            // Noise bands measure noise while skipping the removed regions, and the removed
            // regions are collected once before the loop.
            var block_bins = this.calcBands.Where(band => band.Calc == PowerCalculationMode.Remove)
                .Select(band => band.Bins).ToArray();
            for (var i = 0; i < this.calcBands.Count; i++)
            {
                bins = bg_all[i];
                // A Remove band has its power measured first and its bins then cleared from
                // fftData. Later bands in the loop therefore see the spectrum without them.
                if (this.calcBands[i].Calc == PowerCalculationMode.Remove)
                {
                    RaldarenAnalysis.Power(fftData, ref bins, this.avgBinNoise);
                    RaldarenAnalysis.RemoveBins(fftData, fftData.Length, this.complex, ref bins);
                }
                else if (this.calcBands[i].Calc == PowerCalculationMode.Noise)
                {
                    bins.Power = RaldarenAnalysis.CalculateNoise(
                        fftData,
                        bins.LowBin,
                        bins.HighBin,
                        block_bins,
                        block_bins.Length).NoisePower;
                }
                else if (this.calcBands[i].Calc == PowerCalculationMode.Custom)
                {
                    // Custom powers are expressions and may refer to the variables of bands
                    // earlier in the list.
                    bins.Power = expressionEval.Evaluate(this.calcBands[i].Power);
                }
                else if (this.calcBands[i].Calc != PowerCalculationMode.Reference)
                {
                    RaldarenAnalysis.Power(fftData, ref bins, this.avgBinNoise);
                }

                bg_all[i] = bins;
                this.calcBands[i].Bins = bins;

                // If the user wants to use the power as a variable
                // we can evaluate it now and insert it into the variable list.
                if (!this.calcBands[i].Variable.Equals(string.Empty))
                {
                    // The indexer sets or replaces the value, unlike the Add used when a frequency
                    // is defined, so a band's power replaces its frequency under the same name.
                    expressionEval.Variables[this.calcBands[i].Variable] = bg_all[i].Power;
                }
            }
        }

        /// <summary>
        /// Method that calculates the dynamic range from the worst other spur.
        /// </summary>
        /// <returns>
        /// The dynamic range in dB.
        /// </returns>
        /// <exception cref="NotImplementedException">
        /// Thrown when no band is available to serve as the worst other spur.
        /// </exception>
        private double CalculateDynamicRange()
        {
            // Only bands that are not signal, harmonic, excluded or removed count as other spurs
            // for the dynamic range.
            var spurPower = this.CalcBands.Where(
                band => band.Calc != PowerCalculationMode.Reference
                        && band.Calc != PowerCalculationMode.SpurExclude
                        && band.Calc != PowerCalculationMode.Remove
                        && band.Calc != PowerCalculationMode.Harmonic);

            // Dynamic range cannot be computed without such a band, and Analyze calls this on
            // every run, so the whole analysis throws in that case.
            if (!spurPower.Any())
            {
                throw new NotImplementedException("Dynamic Range requires Worst Other Spur to be calculated!");
            }

            // Convert to linear value here
            var largestSpurPower = spurPower.Max(band => band.Bins.Power);
            // Dynamic range is the inverse of the largest other-spur power. Example: 1e-8 gives
            // 1e8, which is 80 dB.
            var dynamicRange = 1.0 / largestSpurPower;

            return MathFunctions.DBSq(dynamicRange);
        }

        /// <summary>
        /// Calculates the SFDR
        /// </summary>
        /// <param name="stdCalc">
        /// The std Calc.
        /// </param>
        /// <param name="fftData">
        /// The fft Data.
        /// </param>
        /// <param name="start_bin">
        /// The start _bin.
        /// </param>
        /// <param name="end_bin">
        /// The end _bin.
        /// </param>
        /// <param name="ref_power">
        /// The ref_power.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        private double CalculateSFDR(
            StandardCalculations stdCalc, double[] fftData, int start_bin, int end_bin, double ref_power)
        {
            var result = 0.0;

            // When SFDR is not requested it reports 0.0 without looking at the bands.
            if ((stdCalc & StandardCalculations.Sfdr) == 0)
            {
                return result;
            }

            // Here the Harmonic and SpurInclude bands also count as other spurs. The general peak
            // search runs only when no Harmonic or SpurInclude band exists.
            if (this.CalcBands.FirstOrDefault(band => 
                    band.Calc == PowerCalculationMode.Harmonic 
                    || band.Calc == PowerCalculationMode.SpurInclude) == null)
            {
                // No "other spur to fund" calculations, so use the general process;
                // initialize the bin group representing all potentially significant peaks
                var bins = this.CalcBands.Where(
                        band => band.Calc == PowerCalculationMode.Reference
                                || band.Calc == PowerCalculationMode.SpurExclude
                                || band.Calc == PowerCalculationMode.Remove)
                    .Select(band => band.Bins).ToArray();

                // The search uses a full-scale reference of 1.0 and skips the listed groups. It
                // also skips SfdrBinLeakage bins around each group for window leakage.
                result = RaldarenAnalysis.SFDR(
                    fftData,
                    start_bin,
                    end_bin,
                    bins,
                    bins.Length,
                    1.0,
                    this.avgBinNoise,
                    SfdrBinLeakage);

                // see if any of the fundamental / spur-include bands had a worst harmonic
                for (var i = 0; i < this.calcBands.Count; i++)
                {
                    if (this.calcBands[i].Calc == PowerCalculationMode.Harmonic || this.calcBands[i].Calc == PowerCalculationMode.SpurInclude)
                    {
                        // A Harmonic or SpurInclude band that is stronger than the peak found
                        // lowers SFDR to 1 / its power. The result stays set by the worst spur.
                        if (result > 1.0 / this.calcBands[i].Bins.Power)
                        {
                            result = 1.0 / this.calcBands[i].Bins.Power;
                        }
                    }
                }
            }
            else
            {
                // find worst band other than "signal spurs" to output based on input, rather than signal power
                var largestHarmonic = this.CalcBands.Where(
                    band => band.Calc == PowerCalculationMode.Harmonic 
                                 || band.Calc == PowerCalculationMode.SpurInclude).Max(band => band.Bins.Power);
                // This is the inverse of the strongest Harmonic or SpurInclude power. Max throws
                // if no such band exists.
                result = 1.0 / largestHarmonic;
            }

            // if doing dbc, normalize to dbc; the reference may be partially overlapping harmonics.
            if (this.isDbc)
            {
                // With a signal present, the full-scale ratio is multiplied by the reference
                // power. Example: a reference of 0.5 and a spur of 1e-6 give 5e5, about 57 dB.
                result = ref_power / (1.0 / result);
            }

            result = MathFunctions.DBSq(result);

            // return
            return result;
        }
    }
}

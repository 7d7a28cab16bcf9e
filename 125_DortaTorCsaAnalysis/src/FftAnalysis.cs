using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Analysis.Enumerations;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Analysis
{
    public class FftAnalysis
    {
        /// <summary>
        /// List of bands, which can be modified with predefined bands based on the data that is analyzed.
        /// </summary>
        private FrequencyBandList calcBands;
        /// <summary>
        /// Whether or not it is dBc
        /// </summary>
        private bool isDbc;
        /// <summary>
        /// Whether or not harmonics are dBc
        /// </summary>
        private bool harmAreDbc;
        /// <summary>
        /// Whether or not harmonics are provided
        /// </summary>
        private bool hasHarmonics = false;
        /// <summary>
        /// Bin leakage calculations for NcSFDR*.
        /// </summary>
        private static readonly int SfdrBinLeakage = 3;
        /// <summary>
        /// Average noise for the current set of FFT calculations.
        /// </summary>
        private double avgBinNoise;
        /// <summary>
        /// Whether the FFT is complex positive or Complex (+-)
        /// </summary>
        private int complex;
        /// <summary>
        /// The cached results by calculation type.
        /// </summary>
        private readonly Dictionary<StandardCalculations, double> resultLookup = new Dictionary<StandardCalculations, double>();
        public FftAnalysis()
        {
        }
        public bool HasHarmonics
        {
            get
            {
                return this.hasHarmonics;
            }
        }
        public bool HarmAreDbc
        {
            get
            {
                return harmAreDbc;
            }
            set
            {
                harmAreDbc = value;
            }
        }
        public bool IsDbc
        {
            get
            {
                return this.isDbc;
            }
        }
        public FrequencyBandList CalcBands
        {
            get
            {
                return this.calcBands;
            }
        }
        /// <summary>
        /// Analyzes an FFT data set using user defined bands or with predefined options.
        /// </summary>
        /// <param name="fftData">Raw data points calculated from an FFT of size N.</param>
        /// <param name="fs">Sample frequency.</param>
        /// <param name="isComplex">Complex or not.</param>
        /// <param name="userBands">Custom user defined bands to calculate, assumed empty if no custom bands defined (skip null values).</param>
        /// <param name="freqBandCalculator">Configurer instance used to determine how bands and frequencies are adjusted and configured.</param>
        /// <param name="stdCalc">Standard calculations to produce output for.</param>
        /// <returns>Whether or not the analysis was successful.</returns>
        public bool Analyze(double[] fftData, double fs, bool isComplex, FrequencyBandList userBands, FrequencyBandCalculator freqBandCalculator, StandardCalculations stdCalc)
        {
            if( fftData == null || fftData.Length == 0)
            {
                return false;
            }
            FrequencyBandList freqBands;
            ExpressionEvaluator expressionEval = new ExpressionEvaluator();
            double fbn_bw = 0;
            double snr = 0;
            double snrfs = 0;
            double sfdr = 0;
            double thd = 0;
            double sinad = 0;
            double dr = 0;
            int start_bin;
            int end_bin;
            int dc_bin;
            int i;
            double refPower;
            NoiseCalc noiseCalc;
            // With no bands, both entries stay default and calcBands is empty. Loops over
            // calcBands then never touch bgAll.
            BinGroup[] bgAll = new BinGroup[2];
            #region Initialization
            this.complex = Convert.ToInt32(isComplex);
            // Expressions use frequencies in MHz, so fs is exposed to them divided by the value of
            // "1M".
            expressionEval.Variables.Add("fs", fs / (double) (double) "1M".ToFrequency());
            // Create initial bins of interest
            start_bin = RaldarenAnalysis.LimitBin(this.complex, 0, fftData.Length);
            end_bin = RaldarenAnalysis.LimitBin(this.complex, fftData.Length, fftData.Length);
            dc_bin = RaldarenAnalysis.FrequencyToBin(this.complex, 0, fftData.Length, fs);
            RaldarenAnalysis.BinToFrequency(this.complex, start_bin, fftData.Length, fs);
            RaldarenAnalysis.BinToFrequency(this.complex, end_bin, fftData.Length, fs);
            freqBands = freqBandCalculator.PreConfigureBandList(userBands, fftData, fs, isComplex);
            this.calcBands = new FrequencyBandList();
            // Pre calc band analysis if any predefined configurations exist...
            if (freqBands.Count > 0)
            {
                GetBinGroups(freqBands, expressionEval, fs, dc_bin, fftData, start_bin, end_bin, freqBandCalculator);
                this.calcBands = freqBandCalculator.PostConfigureBandList(this.calcBands, fftData, fs, isComplex);
                bgAll = AddPreConfiguredToList(expressionEval, isComplex, fftData.Length, fs, dc_bin, fftData);
                // An empty result is replaced with a single default group so later code has an
                // array to index.
                if (bgAll.Length == 0)
                {
                    bgAll = new BinGroup[1];
                }
            }
            #endregion
            #region Calculations
            // Noise must be computed before reference power and band powers, because Power()
            // subtracts avgBinNoise from every band.
            noiseCalc = CalculateNoiseCalc(fftData, start_bin, end_bin, bgAll);
            // Noise per hertz is average bin noise times N divided by fs, which is the bin width
            // in hertz. For example, N = 1024 and fs = 1 MHz give a bin width of about 977 Hz.
            fbn_bw = (this.avgBinNoise * fftData.Length) / fs;
            i = 0;
            // CalculateRefPower sets the Normal bands' power, so it must run before
            // CalculatePower. CalculatePower skips Normal bands and relies on them already holding
            // their power.
            refPower = CalculateRefPower(ref i, fftData, bgAll);
            // A reference exists only when at least one Normal band was found. Otherwise results
            // are relative to full scale and refPower is forced to 1.
            this.isDbc = (i > 0);
            if (!this.isDbc)
            {
                refPower = 1;
            }
            // Remove bands are zeroed in fftData here. Anything that reads the data after this
            // point sees them removed.
            CalculatePower(fftData, bgAll, expressionEval);
            if ((stdCalc & StandardCalculations.SNR) != 0)
            {
                snr = RaldarenAnalysis.NcSNR(ref noiseCalc, refPower);
                snr = snr.DBSq();
            }
            if ((stdCalc & StandardCalculations.SNRFS) != 0)
            {
                snrfs = RaldarenAnalysis.NcSNR(ref noiseCalc, 1.0);
                snrfs = snrfs.DBSq();
            }
            // SFDR reads the band powers set above. It runs before any value is converted to
            // decibels.
            sfdr = CalculateSFDR(stdCalc, fftData, start_bin, end_bin, refPower);
            // This throws if no band other than Normal, SpurExclude, Remove or Harmonic exists, so
            // Analyze needs at least one such band. Examples are a Noise, Custom or SpurInclude
            // band.
            dr = CalculateDynamicRange();
            FrequencyBand[] harmonics = this.calcBands.Where(band => band.Calc == PowerCalculationMode.Harmonic).ToArray();
            this.hasHarmonics = harmonics.Any();
            #endregion
            #region Remain non-NC based calculations
            // SINAD uses THD as a linear power ratio, before any dBc scaling of harmonics and
            // before the decibel conversion further down.
            if (this.hasHarmonics && ((stdCalc & StandardCalculations.SINAD) != 0))
            {
                thd = RaldarenAnalysis.THD(harmonics.Select(band => band.Bins).ToArray(), harmonics.Length);
                sinad = RaldarenAnalysis.NcSINAD(ref noiseCalc, refPower, thd);
                sinad = sinad.DBSq();
            }

            // MarkerLevel records each band's absolute level in decibels before the dBc division
            // below changes Power.
            for (int j = 0; j < this.calcBands.Count; j++)
            {
                // bgAll is indexed in step with calcBands. Both lists are built in the same order.
                this.calcBands[j].MarkerLevel = bgAll[j].Power.DBSq();
            }
            
            // Harmonic powers become relative to the carrier here. The THD below therefore
            // reflects dBc scaling only when HarmAreDbc is set.
            if (harmAreDbc)
            {
                for (int j = 0; j < this.calcBands.Count; j++)
                {
                    if (this.calcBands[j].Calc == PowerCalculationMode.Harmonic)
                    {
                        bgAll[j].Power /= refPower;
                        this.calcBands[j].Bins = bgAll[j];
                    }
                }
            }
            // THD is recomputed after the dBc division. The linear value used for SINAD above is
            // overwritten.
            if (this.hasHarmonics && ((stdCalc & StandardCalculations.THD) != 0))
            {
                thd = RaldarenAnalysis.THD(harmonics.Select(band => band.Bins).ToArray(), harmonics.Length);
                thd = thd.DBSq();
            }
            // From here on, every band's Power holds decibels, not linear power.
            for (int j = 0; j < this.calcBands.Count; j++)
            {
                bgAll[j].Power = bgAll[j].Power.DBSq();
                this.calcBands[j].Bins = bgAll[j];
            }
            this.avgBinNoise = this.avgBinNoise.DBSq();
            fbn_bw = fbn_bw.DBSq();
            #endregion
            #region Output Storage

            resultLookup.Clear();
            resultLookup.Add(StandardCalculations.ABN, this.avgBinNoise);
            resultLookup.Add(StandardCalculations.NPH, fbn_bw);
            resultLookup.Add(StandardCalculations.SNR, snr);
            resultLookup.Add(StandardCalculations.SNRFS, snrfs);
            resultLookup.Add(StandardCalculations.SFDR, sfdr);
            resultLookup.Add(StandardCalculations.THD, thd);
            resultLookup.Add(StandardCalculations.SINAD, sinad);
            resultLookup.Add(StandardCalculations.DYNAMICRANGE, dr);
            #endregion
            return true;
        }
        
        /// <summary>
        /// Throws KeyNotFoundException until Analyze has succeeded and stored the results.
        /// </summary>
        public double GetResult(StandardCalculations resultName)
        {
            if (resultLookup.ContainsKey(resultName))
            {
                return resultLookup[resultName];
            }
            else
            {
                throw new KeyNotFoundException();
            }
        }

        /// <summary>
        /// Get the initial bin groups from the list of user defined bands.
        /// </summary>
        /// <param name="configBands">List of bands.</param>
        /// <param name="expressionEval">Evaluator for expressions to bin conversions.</param>
        /// <param name="fs">Sample rate.</param>
        /// <param name="dc_bin">DC bin index.</param>
        /// <param name="fftData">The fft data set to determine max bin power levels.</param>
        /// <param name="start_bin">Lowest bin freq.</param>
        /// <param name="end_bin">Highest bin freq.</param>
        /// <param name="freqBandCalculator">The algorithm for configuring the bands and adjusting the frequencies.</param>
        private void GetBinGroups(FrequencyBandList configBands, ExpressionEvaluator expressionEval, double fs, int dc_bin, double[] fftData, int start_bin, int end_bin, FrequencyBandCalculator freqBandCalculator)
        {
            int bin_leakage = 0;
            double freq = 0.0;
            BinGroup[] bgAll = new BinGroup[1];

            List<BinGroup> newBgAll = new List<BinGroup>();
            for (int i = 0; i < configBands.Count; i++)
            {
                FrequencyBand configBand = (FrequencyBand)configBands[i].Clone();
                double xval_temp = expressionEval.Evaluate(configBand.SingleSideBand);
                if (configBand.SingleSideBandUnits == FrequencyBandUnits.Bins)
                {
                    bin_leakage = Convert.ToInt32(xval_temp);
                }
                else
                {
                    // The leakage width given in frequency is converted to a bin count relative to
                    // the DC bin.
                    bin_leakage = RaldarenAnalysis.FrequencyToBin(this.complex, xval_temp * (double)(double)"1M".ToFrequency(), fftData.Length, fs) - dc_bin;
                }
                LocateMethod freqSearchMethod = configBand.Method;
                switch (freqSearchMethod)
                {
                    case LocateMethod.MaxPower:
                        freq = FindAdjustedFreq(configBand, fftData, fftData.Length, this.complex, bin_leakage, fs, start_bin, end_bin, bgAll, 0, freqBandCalculator);
                        break;
                    case LocateMethod.NextMaxPower:
                        // NextMaxPower searches while avoiding every group found so far. bgAll
                        // holds the groups from earlier bands, or one default group if there are
                        // none.
                        freq = FindAdjustedFreq(configBand, fftData, fftData.Length, this.complex, bin_leakage, fs, start_bin, end_bin, bgAll, bgAll.Length, freqBandCalculator);
                        break;
                    default:
                        freq = expressionEval.Evaluate(configBand.Frequency) * (double)"1M".ToFrequency();
                        freq = AdjustFreq(configBand, freq, fs, this.complex, freqBandCalculator);
                        break;
                }
                // The band is rewritten as a fixed frequency in MHz, so later evaluation does not
                // search again.
                configBand.Method = LocateMethod.Frequency;
                configBand.Frequency = Convert.ToString(freq / (double)(double)"1M".ToFrequency());
                configBand.SingleSideBand = Convert.ToString(xval_temp);
                if (!configBand.Variable.Equals(String.Empty))
                {
                    // Dictionary Add throws if two bands share a Variable name.
                    expressionEval.Variables.Add(configBand.Variable, freq / (double)(double)"1M".ToFrequency());
                }

                // Excluded bands are kept as one band. Other bands may be expanded into several
                // bands by the calculator.
                IEnumerable<FrequencyBand> bands = (configBand.IsExcludedFromFreqCalc) ? new List<FrequencyBand>(1) { configBand } : freqBandCalculator.ConfigureBand(configBand, fs, this.complex != 0);
                foreach (FrequencyBand configuredBand in bands)
                {
                    // Leakage is re-evaluated for each configured band because configuration may
                    // change its sideband.
                    xval_temp = expressionEval.Evaluate(configuredBand.SingleSideBand);
                    if (configuredBand.SingleSideBandUnits == FrequencyBandUnits.Bins)
                    {
                        bin_leakage = Convert.ToInt32(xval_temp);
                    }
                    else
                    {
                        bin_leakage = RaldarenAnalysis.FrequencyToBin(this.complex, xval_temp * (double)(double)"1M".ToFrequency(), fftData.Length, fs) - dc_bin;
                    }
                    this.calcBands.Add(configuredBand);
                    // The frequency is folded back into the analyzed band before its bins are
                    // taken.
                    double freq_temp = RaldarenAnalysis.AliasFrequency(complex, Convert.ToDouble(configuredBand.Frequency) * (double)(double)"1M".ToFrequency(), fs);
                    newBgAll.Add(RaldarenAnalysis.FrequencyBins(fftData, fftData.Length, complex, bin_leakage, fs, freq_temp));
                }
                // bgAll is refreshed after every source band so the next NextMaxPower search skips
                // all groups found so far.
                if (newBgAll.Count > 0)
                {
                    bgAll = newBgAll.ToArray();
                }
            }
        }
        /// <summary>
        /// Finds the adjusted frequency.
        /// </summary>
        /// <param name="calcBand">The calculated band.</param>
        /// <param name="fftData">The fft data.</param>
        /// <param name="length">The length.</param>
        /// <param name="isComplex">The is complex value.</param>
        /// <param name="binLeakage">The bin leakage.</param>
        /// <param name="fs">The frequency sample rate.</param>
        /// <param name="startBin">The start bin.</param>
        /// <param name="stopBin">The stop bin.</param>
        /// <param name="bgAll">The bin groups.</param>
        /// <param name="bgAllSize">Size of the bin groups array.</param>
        /// <param name="freqBandCalculator">The configurer.</param>
        /// <returns>The adjusted frequency.</returns>
        private double FindAdjustedFreq(FrequencyBand calcBand, double[] fftData, int length, int isComplex, int binLeakage, double fs, int startBin, int stopBin, BinGroup[] bgAll, int bgAllSize, FrequencyBandCalculator freqBandCalculator)
        {
            BinGroup bg = RaldarenAnalysis.WorstOtherBins(fftData, length, isComplex, binLeakage, fs, startBin, stopBin, bgAll, bgAllSize);
            return AdjustFreq(calcBand, bg.Frequency, fs, isComplex, freqBandCalculator);
        }
        /// <summary>
        /// The frequency is adjusted only for bands that take part in frequency calculation and ask
        /// for adjustment. All other bands return f unchanged.
        /// </summary>
        private static double AdjustFreq(FrequencyBand calcBand, double f, double fs, int isComplex, FrequencyBandCalculator freqBandCalculator)
        {
            if (!calcBand.IsExcludedFromFreqCalc && calcBand.DoAdjustFoundFrequency)
            {
                f = freqBandCalculator.AdjustFoundFrequency(f, fs, isComplex != 0);
            }
            return f;
        }
        /// <summary>
        /// Adds the preConfigured Bins to the List from the calcBands List.
        /// </summary>
        /// <param name="expressionEval">Evaluator for expressions to bin conversions.</param>
        /// <param name="isComplex">The complex value.</param>
        /// <param name="num_samples">The number of samples.</param>
        /// <param name="fs">The frequency sample rate.</param>
        /// <param name="dc_bin">The DC bin.</param>
        /// <param name="fftData">The fft data.</param>
        /// <returns>The bin groups what were preConfigured.</returns>
        private BinGroup[] AddPreConfiguredToList(ExpressionEvaluator expressionEval, bool isComplex, int num_samples, double fs, int dc_bin, double[] fftData)
        {
            List<BinGroup> newBgAll = new List<BinGroup>();
            int bin_leakage = 0;
            int complexFlag = Convert.ToInt32(isComplex);
            foreach (FrequencyBand configBand in this.calcBands)
            {
                double xval_temp = expressionEval.Evaluate(configBand.SingleSideBand);
                if (configBand.SingleSideBandUnits == FrequencyBandUnits.Bins)
                {
                    bin_leakage = Convert.ToInt32(xval_temp);
                }
                else
                {
                    bin_leakage = RaldarenAnalysis.FrequencyToBin(complexFlag, xval_temp * (double)(double)"1M".ToFrequency(), num_samples, fs) - dc_bin;
                }

                double freq_temp = RaldarenAnalysis.AliasFrequency(complexFlag, Convert.ToDouble(configBand.Frequency) * (double)(double)"1M".ToFrequency(), fs);
                configBand.Bins = RaldarenAnalysis.FrequencyBins(fftData, num_samples, complexFlag, bin_leakage, fs, freq_temp);
                newBgAll.Add(configBand.Bins);
            }
            return newBgAll.ToArray();
        }
        /// <summary>
        /// Subtracts noise from excluded bins for accurate noise calculations.
        /// </summary>
        /// <param name="fftData">fftData set</param>
        /// <param name="start_bin">start bin</param>
        /// <param name="end_bin">end bin</param>
        /// <param name="bg_all">bins</param>
        private NoiseCalc CalculateNoiseCalc(double[] fftData, int start_bin, int end_bin, BinGroup[] bg_all)
        {
            BinGroup[] filteredBins = (from band in this.calcBands where band.Calc == PowerCalculationMode.Remove select band.Bins).ToArray();
            NoiseCalc noiseCalc = RaldarenAnalysis.CalculateNoise(fftData, start_bin, end_bin, filteredBins, filteredBins.Length);
            int numNoiseBins = noiseCalc.NumNoiseBins;
            filteredBins = (from band in this.calcBands
                            where (band.Calc == PowerCalculationMode.Reference || band.Calc == PowerCalculationMode.Harmonic || band.Calc == PowerCalculationMode.SpurExclude || band.Calc == PowerCalculationMode.Remove)
                            select band.Bins).ToArray();
            noiseCalc = RaldarenAnalysis.CalculateNoise(fftData, start_bin, end_bin, filteredBins, filteredBins.Length);
            this.avgBinNoise = noiseCalc.AvgBinNoise;
            // Restores the bin count from the first pass. Without it, NoisePower would shrink by
            // the bins that the second pass excluded.
            noiseCalc.NumNoiseBins = numNoiseBins;
            noiseCalc.NoisePower = noiseCalc.NumNoiseBins * noiseCalc.AvgBinNoise;
            return noiseCalc;
        }
        /// <summary>
        /// Calculates the reference power and returns the reference count.
        /// </summary>
        /// <param name="ref_count">The ref count.</param>
        /// <param name="fftData">The fft data.</param>
        /// <param name="bg_all">The bin groups.</param>
        private double CalculateRefPower(ref int ref_count, double[] fftData, BinGroup[] bg_all)
        {
            double refPower = 0.0;
            for (int i = 0; i < this.calcBands.Count; i++)
            {
                if (this.calcBands[i].Calc == PowerCalculationMode.Reference)
                {
                    BinGroup bins = bg_all[i];
                    RaldarenAnalysis.Power(fftData, ref bins, avgBinNoise);
                    bg_all[i] = bins;
                    this.calcBands[i].Bins = bins;
                    refPower += bg_all[i].Power;
                    ref_count = ref_count + 1;
                }
            }
            // The summed power is averaged over the number of Normal bands. For
            // example, two Normal bands of 0.4 and 0.6 give a reference of 0.5.
            refPower /= ref_count;
            return refPower;
        }
        private void CalculatePower(double[] fftData, BinGroup[] bg_all, ExpressionEvaluator expressionEval)
        {
            BinGroup bgTemp;
            BinGroup[] filteredBins = (from band in this.calcBands where band.Calc == PowerCalculationMode.Remove select band.Bins).ToArray();
            for (int i = 0; i < this.calcBands.Count; i++)
            {
                bgTemp = bg_all[i];
                // Remove bands get their power measured first and are then cleared from fftData.
                if (this.calcBands[i].Calc == PowerCalculationMode.Remove)
                {
                    RaldarenAnalysis.Power(fftData, ref bgTemp, avgBinNoise);
                    RaldarenAnalysis.RemoveBins(fftData, fftData.Length, complex, ref bgTemp);
                }
                else if (this.calcBands[i].Calc == PowerCalculationMode.Noise)
                {
                    // Noise band power is the noise inside its own bin range, excluding Remove
                    // bands.
                    bgTemp.Power = RaldarenAnalysis.CalculateNoise(fftData, bgTemp.LowBin, bgTemp.HighBin, filteredBins, filteredBins.Length).NoisePower;
                }
                else if (this.calcBands[i].Calc == PowerCalculationMode.Custom)
                {
                    // Custom bands take their power from an expression, which may refer to
                    // Variables of earlier bands only.
                    bgTemp.Power = expressionEval.Evaluate(this.calcBands[i].Power);
                }
                else if (this.calcBands[i].Calc != PowerCalculationMode.Reference)
                {
                    RaldarenAnalysis.Power(fftData, ref bgTemp, avgBinNoise);
                }
                bg_all[i] = bgTemp;
                this.calcBands[i].Bins = bgTemp;
                if (!this.calcBands[i].Variable.Equals(String.Empty))
                {
                    // The indexer sets or replaces the variable, unlike Add, so an existing name
                    // is overwritten.
                    expressionEval.Variables[this.calcBands[i].Variable] = bg_all[i].Power;
                }
            }
        }
        /// <summary>
        /// Calculates the Dynamic Range value.
        /// </summary>
        /// <returns>The Dynamic Range value.</returns>
        private double CalculateDynamicRange()
        {
            var bands = this.CalcBands.Where(band => band.Calc != PowerCalculationMode.Reference &&
                                                        band.Calc != PowerCalculationMode.SpurExclude &&
                                                        band.Calc != PowerCalculationMode.Remove &&
                                                        band.Calc != PowerCalculationMode.Harmonic);
            if (bands.Any() == false)
            {
                throw new NotImplementedException("Dynamic Range requires Worst Other Spur to be calculated!");
            }
            double highest = bands.Max(band => band.Bins.Power);
            // Dynamic range is full scale over the largest power among the remaining bands. For
            // example, 1e-6 gives 60 dB.
            return (1.0 / highest).DBSq();
        }
        /// <summary>
        /// Calculates the SFDR value.
        /// </summary>
        /// <param name="start_bin">start bin.</param>
        /// <param name="end_bin">end bin.</param>
        /// <param name="ref_power">The ref power.</param>
        private double CalculateSFDR(StandardCalculations stdCalc, double[] fftData, int start_bin, int end_bin, double ref_power)
        {
            double sfdr = 0.0;
            if ((stdCalc & StandardCalculations.SFDR) == 0)
            {
                return sfdr;
            }
            // Without a Harmonic or SpurInclude band, the worst spur is searched
            // outside the signal, SpurExclude and Remove groups.
            if (this.CalcBands.FirstOrDefault(band => band.Calc == PowerCalculationMode.Harmonic ||
                                                        band.Calc == PowerCalculationMode.SpurInclude) == null)
            {
                FrequencyBand[] worst = (from band in this.CalcBands where (band.Calc == PowerCalculationMode.Reference || band.Calc == PowerCalculationMode.SpurExclude || band.Calc == PowerCalculationMode.Remove) select band).ToArray();
                BinGroup[] bins = worst.Select(band => band.Bins).ToArray();
                sfdr = RaldarenAnalysis.SFDR(fftData, start_bin, end_bin, bins, bins.Length, 1.0, avgBinNoise, SfdrBinLeakage);
                
                for (int i = 0; i < this.calcBands.Count; i++)
                {
                    if (this.calcBands[i].Calc == PowerCalculationMode.Harmonic ||
                        this.calcBands[i].Calc == PowerCalculationMode.SpurInclude)
                    {
                        // A smaller ratio means a stronger spur, so the strongest harmonic or
                        // included spur limits SFDR.
                        if (sfdr > (1 / this.calcBands[i].Bins.Power))
                            sfdr = (1 / this.calcBands[i].Bins.Power);
                    }
                }
            }
            else
            {
                // With such bands present, only Harmonic and SpurInclude bands count.
                double worstPower = this.CalcBands.Where(band => band.Calc == PowerCalculationMode.Harmonic ||
                                                        band.Calc == PowerCalculationMode.SpurInclude).Max(band => band.Bins.Power);
                sfdr = 1 / worstPower;
            }
            if (isDbc)
            {
                // The ratio becomes relative to the carrier. This equals ref_power times the
                // full-scale ratio.
                sfdr = ref_power / (1 / sfdr);
            }
            sfdr = sfdr.DBSq();
            return sfdr;
        }
    }
}

/*
 * Exercises FftAnalysis on real spectra from Spectra.Real. The cases are one reference tone with
 * two harmonics, added Remove, Noise and Custom bands, two reference tones, and bad input. Each
 * test builds a FrequencyBandList and calls Analyze with a FrequencyBandCalculator and
 * StandardCalculations.AllFFT. It then reads located bands from CalcBands and figures from
 * GetResult. UserBands supplies DC, a max-power fundamental bound to f1, and harmonics at 2 * f1
 * and 3 * f1. WorstOther adds the NextMaxPower spur band without which Analyze throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Analysis.Enumerations;
using Xunit;

namespace DortaTor.Csa.Analysis.Tests
{
    public class FftAnalysisTests
    {
        // A -6 dBFS tone with harmonics at -60 and -66 dBc in noise 60 dB below it.
        const double A = 0.5, Sigma = 3.5355339e-4;
        /// <summary>
        /// Bins 802 and 1203 are exactly two and three times 401, so the harmonic bands at 2 * f1
        /// and 3 * f1 land on them.
        /// </summary>
        static double[] Tone() => Spectra.Real(Sigma, (A, 401), (A * 1e-3, 802), (A * 0.5e-3, 1203));

        static FrequencyBand Band(string name, string freq, string ssb, PowerCalculationMode calc, LocateMethod method, string variable = "", string power = "")
            => new FrequencyBand(name, name, freq, ssb, FrequencyBandUnits.Bins, calc, power, method, variable);

        /// <summary>
        /// Fund has to stay at index 1, because a test turns bands[1] into a plain spur.
        /// </summary>
        static FrequencyBandList UserBands(params FrequencyBand[] more)
        {
            var bands = new FrequencyBandList
            {
                Band("DC", "0", "6", PowerCalculationMode.SpurExclude, LocateMethod.Frequency),
                Band("Fund", "", "3", PowerCalculationMode.Reference, LocateMethod.MaxPower, "f1"),
                Band("Harm 2", "2 * f1", "3", PowerCalculationMode.Harmonic, LocateMethod.Frequency),
                Band("Harm 3", "3 * f1", "3", PowerCalculationMode.Harmonic, LocateMethod.Frequency),
            };
            bands.AddRange(more);
            return bands;
        }

        /// <summary>
        /// Without this band Analyze throws NotImplementedException naming it, as the last test
        /// shows.
        /// </summary>
        static FrequencyBand WorstOther()
        {
            var band = Band("Worst Other", "", "3", PowerCalculationMode.SpurInclude, LocateMethod.NextMaxPower);
            band.IsExcludedFromFreqCalc = true;
            return band;
        }

        [Fact]
        public void UserBandsGiveSignalCharacteristics()
        {
            var analysis = new FftAnalysis { HarmAreDbc = true };

            Assert.True(analysis.Analyze(Tone(), Spectra.Fs, false, UserBands(WorstOther()), new FrequencyBandCalculator(), StandardCalculations.AllFFT));

            Assert.True(analysis.IsDbc);
            Assert.True(analysis.HasHarmonics);
            var fund = analysis.CalcBands.Single(b => b.Name == "Fund");
            Assert.Equal(Spectra.MHz(401), double.Parse(fund.Frequency), 6);
            // 10 * log10(0.25) ≈ -6.02 dB, the -6 dBFS level of a 0.5 amplitude.
            Assert.Equal(Spectra.Db(A * A), fund.MarkerLevel, 0.01);
            Assert.Equal(-60.0, analysis.CalcBands.Single(b => b.Name == "Harm 2").Bins.Power, 0.3);
            Assert.Equal(Spectra.MHz(1203), analysis.CalcBands.Single(b => b.Name == "Harm 3").Bins.Frequency / 1e6, 6);
            Assert.Equal(60.0, analysis.GetResult(StandardCalculations.SNR), 0.3);
            // SNRFS is 6 dB above SNR because the tone sits 6 dB below full scale.
            Assert.Equal(66.0, analysis.GetResult(StandardCalculations.SNRFS), 0.3);
            Assert.Equal(60.0, analysis.GetResult(StandardCalculations.SFDR), 0.3);
            // THD adds the harmonic power ratios (1e-3)² + (0.5e-3)² = 1.25e-6, about -59.0 dB.
            Assert.Equal(Spectra.Db(1e-6 + 0.25e-6), analysis.GetResult(StandardCalculations.THD), 0.3);
            // The noise ratio 2σ² / A² = 1e-6 plus the harmonics' 1.25e-6 gives 2.25e-6, so SINAD
            // is about 56.5 dB.
            Assert.Equal(-Spectra.Db(2 * Sigma * Sigma / (A * A) + 1.25e-6), analysis.GetResult(StandardCalculations.SINAD), 0.3);
            Assert.True(analysis.GetResult(StandardCalculations.DYNAMICRANGE) > 80);
        }

        [Fact]
        public void WithoutReferenceBandResultsAreFullScale()
        {
            var bands = UserBands(WorstOther());
            // With no Reference band, figures are taken against full scale. The noise and the -66
            // dBFS second harmonic then both sit 66 dB down, giving the 66 dB SNR and SFDR
            // asserted below.
            bands[1].Calc = PowerCalculationMode.SpurExclude;
            var analysis = new FftAnalysis();

            analysis.Analyze(Tone(), Spectra.Fs, false, bands, new FrequencyBandCalculator(), StandardCalculations.AllFFT);

            Assert.False(analysis.IsDbc);
            Assert.Equal(66.0, analysis.GetResult(StandardCalculations.SNR), 0.3);
            Assert.Equal(66.0, analysis.GetResult(StandardCalculations.SFDR), 0.3);
        }

        [Fact]
        public void RemoveBandTakesASpurOutOfTheNoise()
        {
            var spur = Spectra.Real(Sigma, (A, 401), (A * 1e-3, 802), (A * 0.5e-3, 1203), (0.01, 1500));
            // The 0.01 amplitude spur at -40 dBFS is the strongest peak after the fundamental, so
            // NextMaxPower finds it.
            var remove = Band("Spur", "", "3", PowerCalculationMode.Remove, LocateMethod.NextMaxPower);
            var analysis = new FftAnalysis();

            analysis.Analyze(spur, Spectra.Fs, false, UserBands(remove, WorstOther()), new FrequencyBandCalculator(), StandardCalculations.AllFFT);

            Assert.Equal(Spectra.MHz(1500), double.Parse(analysis.CalcBands.Single(b => b.Name == "Spur").Frequency), 6);
            // Analyze zeroes the removed bins in the caller's own array.
            Assert.Equal(0.0, spur[1500]);
            // With the spur taken out, the noise is back to the plain 60 dB below the tone.
            Assert.Equal(60.0, analysis.GetResult(StandardCalculations.SNR), 0.3);
        }

        [Fact]
        public void NoiseAndCustomBandsTakeTheirPower()
        {
            var noise = Band("Noise", "40", "100", PowerCalculationMode.Noise, LocateMethod.Frequency, "n");
            // The power expression uses the Noise band's variable n, and the factor 1000 adds
            // exactly 30 dB.
            var custom = Band("Ratio", "0", "0", PowerCalculationMode.Custom, LocateMethod.Frequency, power: "n * 1000");
            var analysis = new FftAnalysis();

            analysis.Analyze(Tone(), Spectra.Fs, false, UserBands(noise, custom), new FrequencyBandCalculator(), StandardCalculations.AllFFT);

            // 201 bins of noise, each 2 sigma^2 / (N / 2).
            double expected = 201 * 2 * Sigma * Sigma / (Spectra.N / 2);
            double noisePower = analysis.CalcBands.Single(b => b.Name == "Noise").Bins.Power;
            Assert.Equal(Spectra.Db(expected), noisePower, 1.0);
            // Nine decimals hold because the Custom power is computed from the Noise power and not
            // measured.
            Assert.Equal(noisePower + 30, analysis.CalcBands.Single(b => b.Name == "Ratio").Bins.Power, 9);
        }

        [Fact]
        public void TwoReferenceTonesGiveTheSnrOfOneTone()
        {
            // Two -6 dBFS tones, each 60 dB above the noise.
            var tones = Spectra.Real(Sigma, (A, 401), (A, 443));
            var bands = new FrequencyBandList
            {
                Band("DC", "0", "6", PowerCalculationMode.SpurExclude, LocateMethod.Frequency),
                Band("Tone 1", "", "3", PowerCalculationMode.Reference, LocateMethod.MaxPower, "f1"),
                Band("Tone 2", "", "3", PowerCalculationMode.Reference, LocateMethod.NextMaxPower, "f2"),
                WorstOther(),
            };
            var analysis = new FftAnalysis();

            Assert.True(analysis.Analyze(tones, Spectra.Fs, false, bands, new FrequencyBandCalculator(), StandardCalculations.AllFFT));

            // Each tone's power of 0.125 against 1.25e-7 of noise gives 60 dB. The two tones
            // summed would give 63 dB.
            Assert.Equal(60.0, analysis.GetResult(StandardCalculations.SNR), 0.3);
        }

        [Fact]
        public void AnalyzeRefusesNoDataAndNeedsAnOtherSpurBand()
        {
            var analysis = new FftAnalysis();
            // An empty spectrum makes Analyze return false and store no results, so GetResult
            // finds no SNR key.
            Assert.False(analysis.Analyze(new double[0], Spectra.Fs, false, UserBands(), new FrequencyBandCalculator(), StandardCalculations.AllFFT));
            Assert.Throws<KeyNotFoundException>(() => analysis.GetResult(StandardCalculations.SNR));

            // Without a Worst Other band the analysis throws, and its message names the missing
            // band.
            var ex = Assert.Throws<NotImplementedException>(() => analysis.Analyze(Tone(), Spectra.Fs, false, UserBands(), new FrequencyBandCalculator(), StandardCalculations.AllFFT));
            Assert.Contains("Worst Other", ex.Message);
        }
    }
}

/*
 * Runs a complex, NCO-shifted spectrum through FftAnalysis with a DDCFreqBandCalc. It checks that
 * the fundamental, the image band the analysis adds and the second harmonic land at the shifted
 * bins with the expected levels. The bands are a max-power reference bound to f1, a harmonic
 * located at 2 * f1, and a worst-other spur kept out of the frequency calculation.
 */
using System;
using System.Linq;
using DortaTor.Csa.Analysis.Enumerations;
using Xunit;

namespace DortaTor.Csa.Analysis.Tests
{
    public class DDCFreqBandCalcTests
    {
        /// <summary>
        /// Fixes the units to bins, the fourth argument to "3" and the power expression to empty,
        /// and passes the name as both of the first two arguments.
        /// </summary>
        static FrequencyBand Band(string name, string freq, PowerCalculationMode calc, LocateMethod method, string variable = "")
            => new FrequencyBand(name, name, freq, "3", FrequencyBandUnits.Bins, calc, string.Empty, method, variable);

        [Fact]
        public void BandsFollowTheToneThroughTheNcoWithItsImage()
        {
            // NCO at 1229 bins (about 30 MHz), input tone at 1639 bins: the complex output holds the tone at
            // +410 bins, its image (-1639 - 1229 bins) 50 dB down at +1228 bins and the second harmonic
            // (3278 - 1229 bins) 60 dB down at -2047 bins.
            var fft = Spectra.Complex(1e-5, (0.5, 410), (0.5 * Math.Pow(10, -2.5), 1228), (0.5e-3, -2047));
            // 1229 * 100e6 / 4096 is about 30.005 MHz, so the NCO falls exactly on bin 1229 of the
            // test spectrum.
            var calc = new DDCFreqBandCalc { NcoFrequency = 1229 * Spectra.Fs / Spectra.N, IsNcoEnabled = true, IsComplexToReal = false };
            var fund = Band("Fund", "", PowerCalculationMode.Reference, LocateMethod.MaxPower, "f1");
            fund.DoAdjustFoundFrequency = true;
            var worstOther = Band("Worst Other", "", PowerCalculationMode.SpurInclude, LocateMethod.NextMaxPower);
            worstOther.IsExcludedFromFreqCalc = true;
            var bands = new FrequencyBandList { fund, Band("Harm 2", "2 * f1", PowerCalculationMode.Harmonic, LocateMethod.Frequency), worstOther };
            var analysis = new FftAnalysis { HarmAreDbc = true };

            analysis.Analyze(fft, Spectra.Fs, true, bands, calc, StandardCalculations.AllFFT);

            var tone = analysis.CalcBands.Single(b => b.Name == "Fund");
            // 410 bins is 410 * 100 / 4096, about 10.01 MHz.
            Assert.Equal(Spectra.MHz(410), double.Parse(tone.Frequency), 6);
            var image = analysis.CalcBands.Single(b => b.Name == "Fund (Image)");
            Assert.Equal(PowerCalculationMode.SpurExclude, image.Calc);
            Assert.Equal(Spectra.MHz(1228), image.Bins.Frequency / 1e6, 6);
            // The image amplitude is 0.5 * 10^-2.5, and 20 * log10(10^-2.5) gives the expected -50
            // dB below the tone.
            Assert.Equal(-50.0, image.MarkerLevel - tone.MarkerLevel, 0.3);
            var harmonic = analysis.CalcBands.Single(b => b.Name == "Harm 2");
            Assert.Equal(Spectra.MHz(-2047), harmonic.Bins.Frequency / 1e6, 6);
            // The expected -60 is the amplitude ratio 0.5e-3 / 0.5 = 1e-3 in dB, measured against
            // the tone as HarmAreDbc asks.
            Assert.Equal(-60.0, harmonic.Bins.Power, 0.3);
        }
    }
}

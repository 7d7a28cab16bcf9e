/*
 * Checks the two-tone presets. TwoTonePreset and BoundedTwoTonePreset build a FrequencyBandList
 * from a spectrum, and FftAnalysis then locates both tones and their third-order products. In
 * TwoTones, 2F1 - F2 falls at 2 * 401 - 443 = 359 and 2F2 - F1 at 2 * 443 - 401 = 485, at 1e-3 and
 * 0.5e-3 of A1.
 */
using System;
using System.Linq;
using DortaTor.Csa.Analysis.Enumerations;
using Xunit;

namespace DortaTor.Csa.Analysis.Tests
{
    public class PresetTests
    {
        // Tones at bins 401 (-7 dBFS) and 443 (-8 dBFS); third-order products 60 dB below the first.
        const double A1 = 0.45, A2 = 0.4, Sigma = 1e-5;
        static double[] TwoTones() => Spectra.Real(Sigma, (A1, 401), (A2, 443), (A1 * 1e-3, 359), (A1 * 0.5e-3, 485));

        [Fact]
        public void TwoTonePresetFindsBothTonesAndTheirProducts()
        {
            var fft = TwoTones();
            // With both last arguments 0 the tones are detected from the spectrum, as the next
            // test's Fund1 and Fund2 show.
            var bands = new TwoTonePreset().Preset(fft, Spectra.Fs, 0, 10, 0, 0);
            var analysis = new FftAnalysis { HarmAreDbc = true };

            Assert.True(analysis.Analyze(fft, Spectra.Fs, false, bands, new FrequencyBandCalculator(), StandardCalculations.AllFFT));

            Assert.Equal(Spectra.MHz(401), double.Parse(analysis.CalcBands.Single(b => b.Name == "Fund 1").Frequency), 6);
            Assert.Equal(Spectra.MHz(443), double.Parse(analysis.CalcBands.Single(b => b.Name == "Fund 2").Frequency), 6);
            var imd = analysis.CalcBands.Single(b => b.Name == "2F1 - F2");
            Assert.Equal(Spectra.MHz(359), imd.Bins.Frequency / 1e6, 6);
            // The -60 is the ratio 1e-3 to A1 in dB, since the levels are relative to the tone.
            Assert.Equal(-60.0, imd.Bins.Power, 0.3);
            // 0.5e-3 of A1 is 6 dB further down than 1e-3.
            Assert.Equal(-66.0, analysis.CalcBands.Single(b => b.Name == "2F2 - F1").Bins.Power, 0.3);
            // The largest product, at -60 dBc, sets the SFDR.
            Assert.Equal(60.0, analysis.GetResult(StandardCalculations.SFDR), 0.3);
        }

        [Fact]
        public void BoundedTwoTonePresetDetectsTonesAndBoundsTheProducts()
        {
            var fft = TwoTones();
            var preset = new BoundedTwoTonePreset(3);
            var bands = preset.Preset(fft, Spectra.Fs, 0, 10, 0, 0);

            Assert.Equal(Spectra.MHz(401), preset.Fund1, 6);
            Assert.Equal(Spectra.MHz(443), preset.Fund2, 6);
            // DC, two tones, (2 * 3)^2 products and the worst other spur.
            Assert.Equal(3 + 36 + 1, bands.Count);

            var analysis = new FftAnalysis { HarmAreDbc = true };
            analysis.Analyze(fft, Spectra.Fs, false, bands, new FrequencyBandCalculator(), StandardCalculations.AllFFT);

            // Bounded products are named by their signed multiples of each tone, so 2F1 - F2
            // appears here as "+2F1-1F2".
            Assert.Equal(-60.0, analysis.CalcBands.Single(b => b.Name == "+2F1-1F2").Bins.Power, 0.3);
            Assert.Equal(60.0, analysis.GetResult(StandardCalculations.SFDR), 0.3);
        }

        [Fact]
        public void BoundedTwoTonePresetKeepsTheLowerToneFirst()
        {
            var preset = new BoundedTwoTonePreset(1);
            // Given tones are used as they stand, without snapping to the spectrum, and the preset
            // orders them by frequency.
            var bands = preset.Preset(TwoTones(), Spectra.Fs, 0, 10, 20.0, 10.0);

            Assert.Equal(10.0, preset.Fund1);
            Assert.Equal(20.0, preset.Fund2);
            // Only the lower tone becomes the Reference band, and its frequency is written as the
            // text "10".
            Assert.Equal("10", bands.Single(b => b.Calc == PowerCalculationMode.Reference).Frequency);
        }
    }
}

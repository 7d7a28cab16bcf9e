/*
 * Checks the analyses that FourierAnalysisBuilder returns against figures worked out from the
 * synthetic signals in Signals. The cases cover SNR, SFDR, THD, SINAD and noise density for one
 * and two tones, DAC images and Nyquist zones, noise-only input, every named window, noise
 * subtraction from spur amplitude, harmonic-overlap warnings and misuse of the builder. Each test
 * makes a signal with Real, configures a builder, calls Build and casts the result to the analysis
 * type that the configuration should select. Expected decibel values are derived with DB from the
 * tone amplitudes and the noise sigma, and the tolerances leave room for the random noise.
 */
using System;
using System.Linq;
using Xunit;
using static DortaTor.Analysis.Fft.Tests.Signals;

namespace DortaTor.Analysis.Fft.Tests
{
    /// <summary>
    /// Analyses built by FourierAnalysisBuilder, run on FFTW spectra of sampled signals whose
    /// figures are known.
    /// </summary>
    public class FourierAnalysisTests
    {
        /// <summary>
        /// Converts a power ratio to decibels: DB(1e-6) is -60.
        /// </summary>
        static double DB(double ratio) => 10 * Math.Log10(ratio);

        [Fact]
        public void SingleTone_FindsFundamentalAndGivesHarmonicsSnrSfdrThdAndNoiseFloor()
        {
            double sigma = 1e-4;
            // Full scale is 1, so the 0.5 tone sits at -6.02 dBFS. The tone at bin 202 has 1e-3 of
            // its amplitude (-60 dBc), and the tone at bin 303 is a further √10 lower (-70 dBc).
            var data = Real(sigma, 1, (0.5, 101), (0.5e-3, 202), (0.5e-3 / Math.Sqrt(10), 303));

            var analysis = (TypicalNToneAnalysis)new FourierAnalysisBuilder()
                .SampleRate(Fs).FullScaleAmplitude(1.0).TimeDomainData(data).Build();

            Assert.Equal(Freq(101), analysis.Fundamentals.Single().Frequency, 6);
            Assert.Equal(Freq(101), analysis.UntransformedFundamentalTones.Single(), 6);
            Assert.Contains(analysis.Spurs, s => s.Label == "2F1" && s.Type == SpurTypes.Harmonic && s.CenterBin == 202);
            Assert.Equal(-6.02, analysis.CarrierWaveAmplitudeDBFS, 1);
            // SFDR is the carrier over the largest spur, which is the -60 dBc tone at bin 202.
            Assert.Equal(60.0, analysis.SFDR, 0);
            Assert.Equal(202, analysis.LargestSpur.CenterBin);
            // THD adds the harmonic powers relative to the carrier: (1e-3)² + (1e-3/√10)² = 1e-6 +
            // 1e-7.
            Assert.Equal(DB(1e-6 + 1e-7), analysis.THDdBc, 0);
            // The carrier power 0.125 over the noise power 1e-8 gives about 71 dB.
            Assert.InRange(analysis.SNR, Snr(0.5, sigma) - 0.5, Snr(0.5, sigma) + 0.5);
            // One bin of white noise holds 4·sigma²/N of power; NSD spreads 2·sigma² over fs/2.
            Assert.InRange(analysis.AvgBinNoise / (4 * sigma * sigma / N), 0.9, 1.1);
            Assert.Equal(DB(2 * sigma * sigma / (Fs / 2)), analysis.NSD, 0);
            // Both sides of this ratio are doubled, so 0.25 / (2e-8 + 2.75e-7) gives about 59.3
            // dB.
            Assert.InRange(analysis.SINAD, DB(0.25 / (2 * sigma * sigma + 1.1e-6 * 0.25)) - 0.5, DB(0.25 / (2 * sigma * sigma + 1.1e-6 * 0.25)) + 0.5);
            // The harmonics here are far apart, so no overlap warning is raised, unlike in
            // OverlappingHarmonics_AreWarnedOnce.
            Assert.Empty(analysis.Warnings);
        }

        [Fact]
        public void DacTwoTone_CountsInterpolationImagesAndIntermodulation()
        {
            double sigma = 1e-4;
            // The image of F1 from a 2x interpolating DAC lands at fs/2 - F1, 40 dB under F1.
            var data = Real(sigma, 2, (0.25, 101), (0.25, 131), (0.25e-2, N / 2 - 101));

            // Setting the tone count, both frequencies and an interpolation factor makes Build
            // return a DACNToneAnalysis.
            var analysis = new FourierAnalysisBuilder()
                .SampleRate(Fs).TimeDomainData(data)
                .NumberOfTones(2).FundamentalTones(Freq(101), Freq(131))
                .DACInterpolationFactor(2).Build();

            var dac = Assert.IsType<DACNToneAnalysis>(analysis);
            // An interpolation factor of 2 gives two Nyquist zones.
            Assert.Equal(2, dac.NyquistZones);
            Assert.Equal(new[] { 101, 131 }, dac.Fundamentals.Select(s => s.CenterBin).OrderBy(b => b));
            // 2·101 - 131 = 71, so the intermodulation product is labelled 2F1 - F2 and typed as a
            // harmonic.
            Assert.Contains(dac.Spurs, s => s.Label == "2F1 - F2" && s.Type == SpurTypes.Harmonic && s.CenterBin == 71);
            // The image at bin N/2 - 101 = 1947 is the largest spur, ahead of the intermodulation
            // products.
            Assert.Equal(SpurTypes.Image, dac.LargestSpur.Type);
            Assert.Contains("Nyq 2", dac.LargestSpur.Label);
            // The carrier is the sum of both tones, so the image sits 43 dB under it.
            Assert.Equal(-DB(0.25e-2 * 0.25e-2 / (2 * 0.0625)), dac.SFDR, 0);
        }

        [Fact]
        public void MultipleNyquist_FirstZoneFiguresLeaveOutTheSecondZone()
        {
            double sigma = 1e-4;
            // This tone is 70 dB under the 0.5 carrier.
            var h2 = 0.5 * Math.Pow(10, -70 / 20.0);
            // This tone is 50 dB under the carrier. At bin 1500 it lies above 1024, the middle of
            // the band, so the first-zone figures below leave it out.
            var zone2Spur = 0.5 * Math.Pow(10, -50 / 20.0);
            var data = Real(sigma, 3, (0.5, 101), (h2, 202), (zone2Spur, 1500));

            var dac = (DACNToneAnalysis)new FourierAnalysisBuilder()
                .SampleRate(Fs).TimeDomainData(data).FundamentalTone(Freq(101))
                .DACOutputOverSamplingRatio(2).Build();

            Assert.Equal(2, dac.NyquistZones);
            // SFDR over the whole band is set by the -50 dBc tone, while the first zone sees only
            // the -70 dBc one.
            Assert.Equal(50.0, dac.SFDR, 0);
            Assert.Equal(70.0, dac.FirstNyquistSFDR, 0);
            // The unknown spur counts as noise over the whole band; the first zone has half the
            // noise bandwidth, so 3 dB more SNR.
            Assert.Equal(DB(0.25 / (2 * sigma * sigma + zone2Spur * zone2Spur)), dac.SNR, 0);
            // Half the noise bandwidth means half the noise power, and 10·log10(2) ≈ 3.01 dB.
            Assert.InRange(dac.FirstNyquistSNR, Snr(0.5, sigma) + 3.01 - 0.5, Snr(0.5, sigma) + 3.01 + 0.5);
        }

        [Fact]
        public void NoTones_GivesNoiseOnlyAnalysis()
        {
            double sigma = 1e-3;
            // A lone 0.01 tone in noise with sigma 1e-3. With NumberOfTones(0) it becomes the
            // largest spur rather than a fundamental.
            var data = Real(sigma, 4, (1e-2, 700));

            var analysis = new FourierAnalysisBuilder()
                .SampleRate(Fs).TimeDomainData(data).NumberOfTones(0).Build();

            var noiseOnly = Assert.IsType<NoiseOnlyAnalysis>(analysis);
            Assert.Equal(700, noiseOnly.LargestSpur.CenterBin);
            // An amplitude of 1e-2 against full scale gives 20·log10(0.01) = -40 dB, written here
            // as DB of the squared ratio.
            Assert.Equal(DB(1e-4), noiseOnly.LargestSpurAmplitudeDBFS, 0);
            // The doubled noise and spur powers, 2e-6 + 1e-4 = 1.02e-4, put SNRFS at about 39.9
            // dB.
            Assert.Equal(-DB(2 * sigma * sigma + 1e-4), noiseOnly.SNRFS, 0);
        }

        /// <summary>
        /// Each name must match a static factory method on Windows, because the theory calls it by
        /// reflection.
        /// </summary>
        public static TheoryData<string> WindowNames => new TheoryData<string>
        {
            "Hann", "Hamming", "Blackman", "BlackmanHarris", "BlackmanHarrisFourTap",
            "BlackmanHarrisSevenTap", "ExactBlackman", "FlatTop", "LowSidelobe"
        };

        /// <summary>
        /// Each window, set up through its Windows factory, must keep the tone power inside its
        /// spreading radius and keep the noise power (noise-bandwidth scaling).
        /// </summary>
        [Theory]
        [MemberData(nameof(WindowNames))]
        public void EachWindow_KeepsToneAndNoisePower(string windowName)
        {
            double sigma = 1e-4;
            var data = Real(sigma, 5, (0.5, 101));
            var builder = new FourierAnalysisBuilder().SampleRate(Fs).TimeDomainData(data);
            // Reflection finds the static method by name and passes the builder as its single
            // argument. A name with no such method makes GetMethod return null, and Invoke then
            // throws.
            var window = (IWindowingRoutine)typeof(Windows).GetMethod(windowName).Invoke(null, new object[] { builder });

            var analysis = (TypicalNToneAnalysis)builder.WindowingRoutine(window).Build();

            Assert.Equal(windowName, window.Name);
            // The fundamental's right edge sits SpectralSpreadingRadius bins past its center.
            Assert.Equal(window.SpectralSpreadingRadius, (uint)(analysis.Fundamentals[0].RightBin - analysis.Fundamentals[0].CenterBin));
            // Every window gives the same -6.02 dBFS carrier and the same SNR range, which checks
            // its amplitude scaling and its noise-bandwidth scaling.
            Assert.Equal(-6.02, analysis.CarrierWaveAmplitudeDBFS, 1);
            Assert.InRange(analysis.SNR, Snr(0.5, sigma) - 0.5, Snr(0.5, sigma) + 0.5);
        }

        [Fact]
        public void SpurAmplitude_TakesOutTheNoiseUnderItsBinsOnlyWhenAsked()
        {
            // A noise sigma of 1e-2 is large enough that the noise under the tone's bins shows up
            // in its amplitude.
            var data = Real(1e-2, 9, (0.5, 101));
            Func<bool, TypicalNToneAnalysis> build = subtract =>
            {
                var builder = new FourierAnalysisBuilder().SampleRate(Fs).TimeDomainData(data).SubtractNoiseFromSpurAmplitude(subtract);
                return (TypicalNToneAnalysis)builder.WindowingRoutine(Windows.Hann(builder)).Build();
            };

            var kept = build(false);
            var subtracted = build(true);

            // Turning subtraction on lowers the raw carrier amplitude by exactly three times the
            // average bin noise, to 12 decimal places.
            Assert.Equal(3 * subtracted.AvgBinNoise, kept.CarrierWaveAmplitudeRaw - subtracted.CarrierWaveAmplitudeRaw, 12);
        }

        [Fact]
        public void OverlappingHarmonics_AreWarnedOnce()
        {
            // A tone at bin 3 puts its harmonics at bins 6, 9 and so on. Under the wide seven-tap
            // window these fall within each other's spreading.
            var data = Real(1e-5, 6, (0.5, 3));
            var builder = new FourierAnalysisBuilder().SampleRate(Fs).TimeDomainData(data);
            builder.WindowingRoutine(Windows.BlackmanHarrisSevenTap(builder));

            var analysis = (TypicalNToneAnalysis)builder.Build();
            var spurs = analysis.Spurs;

            // The overlap is reported as one warning, not one warning per overlapping pair.
            var warning = Assert.Single(analysis.Warnings);
            Assert.Equal(Warning.WarningTypes.OverlappingHarmonics, warning.Type);
        }

        [Fact]
        public void BuilderErrors_NoDataMismatchedComplexDataAndReusedData()
        {
            // Build with no data throws InvalidOperationException, and TimeDomainData rejects real
            // and imaginary arrays of unequal length.
            Assert.Throws<InvalidOperationException>(() => new FourierAnalysisBuilder().Build());
            Assert.Throws<ArgumentException>(() => new FourierAnalysisBuilder().TimeDomainData(new double[4], new double[3]));

            // With PreserveData(false) the first Build uses up the data, so a second Build without
            // new data throws. Giving fresh data makes the builder usable again.
            var builder = new FourierAnalysisBuilder().SampleRate(Fs).PreserveData(false).TimeDomainData(Real(1e-4, 7, (0.5, 101)));
            builder.Build();
            Assert.Throws<InvalidOperationException>(() => builder.Build());
            Assert.NotNull(builder.TimeDomainData(Real(1e-4, 8, (0.5, 101))).Build());
        }
    }
}

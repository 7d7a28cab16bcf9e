/*
 * Checks the spectrum side of FourierAnalysisBuilder: complex spectra symmetric about DC with
 * negative frequencies and phase, mirror-image lookup of fundamentals, averaging of queued time
 * records across successive Build calls, and the raw FourierTransforms entry points. ComplexTone
 * makes an exact complex exponential, so all of its power falls into one bin. The averaging tests
 * reuse a single builder so that its queue carries over from one Build to the next.
 */
using System;
using System.Linq;
using Xunit;
using static DortaTor.Analysis.Fft.Tests.Signals;

namespace DortaTor.Analysis.Fft.Tests
{
    /// <summary>
    /// The FFTW and averaging amplitude spectrum providers, as the builder sets them up.
    /// </summary>
    public class SpectrumProviderTests
    {
        /// <summary>
        /// With re = A·cos and im = A·sin the samples form A·e^{i(2πkn/N+φ)}, and a negative bin
        /// gives a negative-frequency tone.
        /// </summary>
        static void ComplexTone(double amplitude, int bin, double phase, out double[] re, out double[] im)
        {
            re = new double[N];
            im = new double[N];
            for (int n = 0; n < N; n++)
            {
                re[n] = amplitude * Math.Cos(2 * Math.PI * bin * n / N + phase);
                im[n] = amplitude * Math.Sin(2 * Math.PI * bin * n / N + phase);
            }
        }

        [Fact]
        public void Fftw_ComplexDataAboutDC_GivesNegativeToneWithAmplitudeAndPhase()
        {
            ComplexTone(0.5, -300, 0.7, out var re, out var im);

            var analysis = (TypicalNToneAnalysis)new FourierAnalysisBuilder()
                .SampleRate(Fs).TimeDomainData(re, im)
                .SpectrumSymmetry(Symmetries.SymmetricAboutDC).IsPhaseInfoProvided(true).Build();

            var tone = analysis.Fundamentals.Single();
            Assert.Equal(-Freq(300), tone.Frequency, 6);
            // Bin -300 appears at index N/2 - 300 = 1748, which puts DC at index N/2 in this
            // layout.
            Assert.Equal(N / 2 - 300, tone.CenterBin);
            // The 0.5 amplitude reads -6.02 dBFS, to the tighter tolerance of 2 decimals since
            // there is no noise.
            Assert.Equal(-6.02, analysis.CarrierWaveAmplitudeDBFS, 2);
            // The phase at the tone's bin is the 0.7 radians given to ComplexTone.
            Assert.Equal(0.7, analysis.OriginalPhaseSpectrumDoNotMutate[tone.CenterBin], 6);
            // Complex input keeps all N bins.
            Assert.Equal(N, analysis.AmplitudeSpectrumLength);
        }

        [Fact]
        public void MirrorImageTones_TakeTheStrongerSide()
        {
            // The tone sits at -300 while the requested fundamental is +300. The asserted result
            // is the negative side, which holds the power.
            ComplexTone(0.5, -300, 0.0, out var re, out var im);

            var analysis = (TypicalNToneAnalysis)new FourierAnalysisBuilder()
                .SampleRate(Fs).TimeDomainData(re, im).SpectrumSymmetry(Symmetries.SymmetricAboutDC)
                .FundamentalTone(Freq(300)).FundamentalTonesProvider(FundamentalToneProvidersEnum.MirrorImageFundamentalTones)
                .Build();

            Assert.Equal(-Freq(300), analysis.UntransformedFundamentalTones.Single(), 6);
        }

        [Fact]
        public void Averaging_EachBuildAveragesTheSpectraEnqueuedSoFar()
        {
            var first = Real(1e-3, 11, (0.5, 101));
            var second = Real(1e-3, 12, (0.5, 101));
            // This copy is kept to show that enqueuing leaves the caller's array unchanged.
            var firstCopy = (double[])first.Clone();
            var builder = new FourierAnalysisBuilder().SampleRate(Fs).WindowingRoutine(new Hann());

            // Enqueuing with a queue length of 4 reports how many records are held. The spectrum
            // is cloned so that it keeps its values from after the first Build.
            var single = builder.EnqueueTimeDomainData(first, 4, out int afterFirst).Build().PerformanceIntensiveAmplitudeSpectrumClone;
            var averaged = (TypicalNToneAnalysis)builder.EnqueueTimeDomainData(second, 4, out int afterSecond).Build();
            // A separate builder gives the spectrum of the second record alone, for comparison.
            var secondAlone = new FourierAnalysisBuilder().SampleRate(Fs).WindowingRoutine(new Hann()).TimeDomainData(second).Build().AmplitudeSpectrum;

            Assert.Equal(new[] { 1, 2 }, new[] { afterFirst, afterSecond });
            // Each bin after the second Build is the plain mean of the two single-record spectra,
            // (a + b) / 2, to 12 decimal places.
            for (int i = 0; i < N; i++)
                Assert.Equal((single[i] + secondAlone[i]) / 2, averaged.GetBinValue(i), 12);
            Assert.Equal(firstCopy, first);
            Assert.Equal(Freq(101), averaged.Fundamentals.Single().Frequency, 6);
        }

        [Fact]
        public void Averaging_TruncatesLongerResetsOnShorterAndKeepsTheQueueLength()
        {
            var builder = new FourierAnalysisBuilder().SampleRate(Fs);
            builder.EnqueueTimeDomainData(Real(1e-3, 13, (0.5, 101)));
            // 2N samples, with the second half all zero.
            var longer = Real(1e-3, 14, (0.5, 101)).Concat(new double[N]).ToArray();

            // A record longer than the queued ones is cut to N samples, and one warning is raised.
            var truncated = builder.EnqueueTimeDomainData(longer).Build();
            Assert.Equal(N, truncated.AmplitudeSpectrumLength);
            Assert.Equal(Warning.WarningTypes.AveragingFFTSampleCountTruncated, Assert.Single(truncated.Warnings).Type);

            // A record of N/2 samples no longer matches the queue, so the queue restarts with this
            // record alone: the count is 1 and the spectrum has N/2 bins.
            var reset = builder.EnqueueTimeDomainData(new double[N / 2].Select((_, n) => 0.5 * Math.Sin(2 * Math.PI * 50 * n / (N / 2))).ToArray(), 2, out int queued).Build();
            Assert.Equal(1, queued);
            Assert.Equal(N / 2, reset.AmplitudeSpectrumLength);
            Assert.Equal(Warning.WarningTypes.AveragingFFTDataResetSampleCountChanged, Assert.Single(reset.Warnings).Type);

            builder.EnqueueTimeDomainData(new double[N / 2], 2, out queued);
            builder.EnqueueTimeDomainData(new double[N / 2], 2, out queued);
            // With a queue length of 2, the count stops at 2 however many records are added.
            Assert.Equal(2, queued);
        }

        [Fact]
        public void FourierTransforms_ScaleDcAndToneAndRejectBadInput()
        {
            // A constant 0.3 gives 0.09 at DC, so each bin holds power, the square of the
            // amplitude.
            var dc = FourierTransforms.RealFFTW(Enumerable.Repeat(0.3, 64).ToArray());
            Assert.Equal(0.09, dc[0], 12);

            var tone = FourierTransforms.RealFFTW(Enumerable.Range(0, 64).Select(n => 0.5 * Math.Cos(2 * Math.PI * 5 * n / 64)).ToArray(), null, new DefaultBufferProvider());
            // A 0.5 cosine at bin 5 likewise gives 0.25 in bin 5.
            Assert.Equal(0.25, tone[5], 12);

            // Null input to either transform and a complex array of odd length 7 all throw.
            // Assert.Throws<Exception> requires the thrown type to be exactly Exception.
            Assert.Throws<Exception>(() => FourierTransforms.RealFFTW(null));
            Assert.Throws<Exception>(() => FourierTransforms.ComplexFFTW(null));
            Assert.Throws<Exception>(() => FourierTransforms.ComplexFFTW(new double[7]));
        }
    }
}

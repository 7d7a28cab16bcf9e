/*
 * Replaces the common FFT results with an analysis confined to the NSR passband when a capture was
 * taken in app mode 7. Other modes, and data without history, just pass the base results through.
 * ProcessData reads the pair's app mode, sample rate, NSR tune frequency and bandwidth mode from
 * the first metadata entry and turns them into band-edge fractions of Nyquist. It then configures
 * a TypicalNToneAnalysis through base.Builder with the nested cone calculator. Finally it fills
 * results with band edges, noise metrics and spur frequencies and powers, and stores plot notes
 * per source id for GenerateXyResultData.
 */
using DortaTor.Analysis.Fft;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chip.AD9694.Plugin.Analyzers {
    public class AD6684FFTAnalyzer : CommonFFTAnalyzer, IFFTAnalyzer {
        /// <summary>
        /// Gives each spur a symmetric cone of bins, center ± a half-width chosen by spur type. For
        /// example, a fundamental half-width of 3 at center bin 100 gives bins 97 to 103.
        /// </summary>
        class CustomSpurAmplitudeCalculator<T> : ISpurAmplitudeCalc<T> where T : IHasNoiseConcept {

            private readonly int dc;
            private readonly int harmonic;
            private readonly int fundamental;
            private readonly int worst;
            private readonly int typical;

            public CustomSpurAmplitudeCalculator(int harmonic, int fundamental, int dc, int worst, int typical) {
                this.harmonic = harmonic;
                this.fundamental = fundamental;
                this.dc = dc;
                this.worst = worst;
                this.typical = typical;
            }

            /// <summary>
            /// Used when only a center bin is known; ProcessData passes HarmonicBins as the typical
            /// width.
            /// </summary>
            public void AmplitudeCone(T fftAnalysis, int centerBin, out int leftBin, out int rightBin) {
                leftBin = centerBin - typical;
                rightBin = centerBin + typical;
            }

            public void AmplitudeCone(T fftAnalysis, ISpur spur, out int leftBin, out int rightBin) {
                switch (SetSpectralLeakageType(spur, spur.Label)) {
                    case SpurType.Harmonic:
                        leftBin = spur.CenterBin - harmonic;
                        rightBin = spur.CenterBin + harmonic;
                        break;
                    case SpurType.Fundamental:
                        leftBin = spur.CenterBin - fundamental;
                        rightBin = spur.CenterBin + fundamental;
                        break;
                    case SpurType.DC:
                        leftBin = spur.CenterBin - dc;
                        rightBin = spur.CenterBin + dc;
                        break;
                    case SpurType.WorstOther:
                        leftBin = spur.CenterBin - worst;
                        rightBin = spur.CenterBin + worst;
                        break;
                    default:
                        leftBin = spur.CenterBin - dc;
                        rightBin = spur.CenterBin + dc;
                        break;
                }
            }

            /// <summary>
            /// Carrier and Fundamental both map to Fundamental, and a plain Spur maps to
            /// WorstOther. Any other type falls back to Harmonic.
            /// </summary>
            private SpurType SetSpectralLeakageType(ISpur spur, string label) {
                if (spur.Type == SpurTypes.Carrier || spur.Type == SpurTypes.Fundamental) {
                    return SpurType.Fundamental;
                }
                if (spur.Type == SpurTypes.DC) {
                    return SpurType.DC;
                }
                if (spur.Type == SpurTypes.Harmonic) {
                    return SpurType.Harmonic;
                }
                if (spur.Type == SpurTypes.Spur) {
                    return SpurType.WorstOther;
                }
                return SpurType.Harmonic;
            }

            private enum SpurType { Harmonic, DC, Fundamental, WorstOther }
        }

        private FFTSettings settings = null;
        private DeviceParameterCollection results = new DeviceParameterCollection();
        /// <summary>
        /// Bin width in MHz for the current capture, used to turn bin indices into x ranges for
        /// notes.
        /// </summary>
        private double megaHzPerbin;
        private string p;
        /// <summary>
        /// Notes per source id; each NSR call replaces that source's list.
        /// </summary>
        private readonly Dictionary<int, List<IXyNote>> storeNotes = new Dictionary<int, List<IXyNote>>();
        /// <summary>
        /// Returns the set built by the latest ProcessData call.
        /// </summary>
        public override IDeviceParameterCollection GetAnalysisResults() { return results; }

        public override void ProcessData(ISampleData data) {
            // Both result stores are emptied before the base analysis runs, so no results from an
            // earlier call survive.
            this.results.Clear();
            this.ResetResults();
            base.ProcessData(data);
            DataMetaInformation dataMetaInformation;
            // Without data history there are no metadata keys to read, so the base results are
            // copied as they are.
            if (data.DataHistory != null && data.DataHistory.Any<IDataMetaInformation>()) {
                dataMetaInformation = new DataMetaInformation(data.DataHistory.First<IDataMetaInformation>());
            }
            else {
                dataMetaInformation = null;
                foreach (IDeviceParameter analysisResult in base.GetAnalysisResults()) {
                    this.results.Add(analysisResult);
                }
                return;
            }
            VirtualRangeValidator<decimal> frequencyValidator = new VirtualRangeValidator<decimal>(decimal.MinValue, decimal.MaxValue, decimal.One, Prefixes.Auto, Units.Hertz);
            VirtualRangeValidator<double> hertzValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.Auto, Units.Hertz);
            VirtualRangeValidator<double> dbfsValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.DecibelsFullScale);
            VirtualRangeValidator<double> decibelValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.Decibels);
            VirtualRangeValidator<double> nsdValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.DecibelsPerHz);
            VirtualRangeValidator<double> plainValidator = new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, double.Epsilon, Prefixes.None, Units.Normal);
            // SourceId 0 or 1 gives pair "AB", and anything higher gives "CD". Odd ids give "B/D".
            // For example, SourceId 3 gives CD with B/D.
            string pair = dataMetaInformation.SourceId < 2 ? "AB" : "CD";
            string channel = dataMetaInformation.SourceId % 2 == 1 ? "B/D" : "A/C";
            int appMode = (int)dataMetaInformation[string.Concat(this.p, pair, "-chip_app_mode")];
            decimal sampleRate = (decimal)dataMetaInformation[string.Concat(this.p, pair, "-fs")];
            // For example, 245.76 MHz over 16384 samples is 15000 Hz, or 0.015 MHz per bin.
            this.megaHzPerbin = ((double)sampleRate / (double)data.Count) / 1000000;
            // Only NSR mode gets the banded analysis; every other mode keeps the base results.
            if (appMode != 7) {
                foreach (IDeviceParameter analysisResult in base.GetAnalysisResults()) {
                    this.results.Add(analysisResult);
                }
                return;
            }
            byte tuneFrequency = (byte)dataMetaInformation[string.Concat(this.p, pair, "-", channel, "_nsr_tune_freq")];
            // Mode 0 gives 0.21, and any other value gives 0.28. This is the band width as a
            // fraction of the sample rate.
            double bandwidth = (int)dataMetaInformation[string.Concat(this.p, pair, "-", channel, "_nsr_bw_mode")] == 0 ? 0.21 : 0.28;
            // Fractions are of Nyquist (fs/2). For tune 10 and mode 0: left = 0.1, and right = 0.1
            // + 0.42 = 0.52.
            double leftFraction = 0.005 * tuneFrequency * 2;
            double rightFraction = leftFraction + bandwidth * 2;
            double[] analyzedData = base.GetAnalyzedData();
            base.GetAnalysisResults();
            base.Builder = base.GetFourierAnalysisBuilder(dataMetaInformation.SourceId, dataMetaInformation.UniqueId, true);
            base.Builder.SampleRate((double)sampleRate);
            base.Builder.AmplitudeSpectrumData(analyzedData);
            base.Builder.TimeDomainData(data.XData.ToArray<double>());
            // The two bound fractions restrict the tone, noise and spur search to the NSR band.
            base.Builder.SpectrumLeftBoundFraction(leftFraction);
            base.Builder.SpectrumRightBoundFraction(rightFraction);
            base.Builder.NumberOfTones(1);
            base.Builder.FullScaleAmplitude(1);
            base.Builder.PreserveData(false);
            base.Builder.FundamentalTonesProvider(FundamentalToneProvidersEnum.Dbfs);
            base.Builder.CarrierWaveAmplitudeCalculator(CarrierWaveAmplitudeCalculators.AbsoluteValue);
            // Complex captures use complex symmetry; real ones are treated as real odd.
            base.Builder.SpectrumSymmetry(this.settings.IsComplex ? Symmetries.Complex : Symmetries.RealOdd);
            // HarmonicBins is passed twice: once as the harmonic width and again as the typical
            // width used for center-bin cones.
            base.Builder.SpurAmplitudeCalculator<TypicalNToneAnalysis>(new CustomSpurAmplitudeCalculator<TypicalNToneAnalysis>(this.settings.CustomBandSettings.HarmonicBins, this.settings.CustomBandSettings.FundamentalBins, this.settings.CustomBandSettings.DcBins, this.settings.CustomBandSettings.WorstOtherBins, this.settings.CustomBandSettings.HarmonicBins));
            // The as cast yields null if the builder produces any other analysis type.
            TypicalNToneAnalysis builder = base.Builder.Build() as TypicalNToneAnalysis;
            // From the base results only Date and Time are kept; every other metric comes from the
            // NSR analysis.
            foreach (IDeviceParameter deviceParameter in base.GetAnalysisResults().Where<IDeviceParameter>((IDeviceParameter s) => (s.Name == "Date" || s.Name == "Time"))) {
                this.results.Add(deviceParameter);
            }
            int sourceId = dataMetaInformation.SourceId;
            // Reports the band width as a percentage of the sample rate. Right minus left is 2 ×
            // bandwidth × fs/2, which equals bandwidth × fs.
            this.results.Add(new AnalysisResultParameter<double>("NSR BW Mode (%)", "nsr_bw_mode", bandwidth == 0.21 ? 21 : 28.000000000000004, plainValidator, sourceId));
            // With fs = 245.76 MHz and the example above, F0 = 0.1 × 122.88 = 12.288 MHz, Fcenter
            // = 0.31 × 122.88 ≈ 38.09 MHz, and F1 = 0.52 × 122.88 ≈ 63.90 MHz.
            this.results.Add(new AnalysisResultParameter<decimal>("NSR F0", "nsr_left_freq", (decimal)leftFraction * (sampleRate / 2m), frequencyValidator, sourceId));
            this.results.Add(new AnalysisResultParameter<decimal>("NSR Fcenter", "nsr_center_freq", ((decimal)leftFraction + (decimal)bandwidth) * (sampleRate / 2m), frequencyValidator, sourceId));
            this.results.Add(new AnalysisResultParameter<decimal>("NSR F1", "nsr_right_freq", (decimal)rightFraction * (sampleRate / 2m), frequencyValidator, sourceId));
            this.results.Add(new AnalysisResultParameter<double>("Sample Frequency", "sample-frequency", builder.SampleRate, hertzValidator, sourceId));
            this.results.Add(new AnalysisResultParameter<double>("Samples", "samples", (double)data.Count, plainValidator, sourceId));
            this.results.Add(new AnalysisResultParameter<double>("Noise / Hz", "noiseperhz", builder.NSD, nsdValidator, sourceId));
            // The average bin noise is converted to dB with 10·log10, as a power ratio.
            this.results.Add(new AnalysisResultParameter<double>("Avg Bin Noise", "avgbinnoise", 10 * Math.Log10(builder.AvgBinNoise), decibelValidator, sourceId));
            this.results.Add(new AnalysisResultParameter<double>("SNR", "snr", builder.SNR, decibelValidator, sourceId));
            this.results.Add(new AnalysisResultParameter<double>("SNR FS", "snrfs", builder.SNRFS, decibelValidator, sourceId));
            this.results.Add(new AnalysisResultParameter<double>("SFDR", "sfdr", builder.SFDR, decibelValidator, sourceId));
            this.results.Add(new AnalysisResultParameter<double>("THD", "thd", builder.THDdBFS, dbfsValidator, sourceId));
            this.results.Add(new AnalysisResultParameter<double>("SINAD", "sinad", builder.SINAD, decibelValidator, sourceId));
            List<IXyNote> notes = new List<IXyNote>(builder.Spurs.Length);
            // A fresh list replaces this source's earlier notes, and the same list is later handed
            // to GenerateXyResultData.
            this.storeNotes[sourceId] = notes;
            foreach (Spur spur in builder.Spurs) {
                // Fundamentals are named "Fund". Harmonics are named "Harm " plus their label with
                // leading and trailing 'F' and '1' characters trimmed. Other spurs keep their
                // label, which also prefixes their result names.
                string type = spur.Type == SpurTypes.Fundamental ? "Fund" : (spur.Type == SpurTypes.Harmonic ? String.Concat("Harm ", spur.Label.Trim(new char[] { 'F', '1' })) : spur.Label);
                // The cone comes from the custom calculator; its bins are scaled to MHz for the
                // note's x range, while the y range is the single amplitude point.
                builder.CalculateSpurAmplitudeCone(spur, out var leftBin, out var rightBin);
                this.storeNotes[sourceId].Add(new XyNote(type, spur.Label, Range<double>.Create(leftBin * this.megaHzPerbin, rightBin * this.megaHzPerbin), Range<double>.Create(spur.AmplitudeDBFS, spur.AmplitudeDBFS)));
                this.results.Add(new AnalysisResultParameter<double>(String.Concat(type, " Frequency"), String.Concat(type, "-frequency"), spur.Frequency, hertzValidator, sourceId));
                this.results.Add(new AnalysisResultParameter<double>(String.Concat(type, " Power"), String.Concat(type, "-power"), spur.AmplitudeDBFS, dbfsValidator, sourceId));
            }
            // The cast throws an InvalidCastException if WorstOther is any other spur type; it is
            // needed to read Frequency and the bin edges.
            AmplitudelessSpur worstOther = (AmplitudelessSpur)builder.WorstOther;
            this.results.Add(new AnalysisResultParameter<double>("Worst Other Frequency", "worst-other-frequency", worstOther.Frequency, hertzValidator, sourceId));
            this.results.Add(new AnalysisResultParameter<double>("Worst Other Power", "worst-other-power", builder.WorstOther.AmplitudeDBFS, dbfsValidator, sourceId));
            // Shades from the right band edge up to Nyquist, in MHz, at a fixed y of -5.
            this.storeNotes[sourceId].Add(new XyNote("Outside Right Band Edge", "Right Band Edge", Range<double>.Create((rightFraction * ((double)sampleRate / 2)) / 1000000, (double)sampleRate / 2000000), Range<double>.Create(-5, -5)));
            // Shades from 0 Hz to the left band edge, in MHz, at a fixed y of -5.
            this.storeNotes[sourceId].Add(new XyNote("Outside Left Band Edge", "Left Band Edge", Range<double>.Create(0, (leftFraction * ((double)sampleRate / 2)) / 1000000), Range<double>.Create(-5, -5)));
            this.storeNotes[sourceId].Add(new XyNote(worstOther.Label, worstOther.Label, Range<double>.Create(worstOther.LeftBin * this.megaHzPerbin, worstOther.RightBin * this.megaHzPerbin), Range<double>.Create(builder.WorstOther.AmplitudeDBFS, builder.WorstOther.AmplitudeDBFS)));
            // Only the last dot-separated segment of the source path names the plot data.
            string sourceName = dataMetaInformation.SourcePath.Split(new char[] { '.' }).Last<string>();
            base.GenerateXyResultData(sourceName, notes, analyzedData);
        }
    }
}

/*
 * Builds a sampled multi-tone signal. Each tone gets its own sine generator, and a SignalBuilder
 * sums them into real or complex sample data, adds display metadata and can round the samples to
 * integer codes. Each tone's settings live in four parallel stacks, which NumberOfSineWavesChanged
 * pushes and pops together while keeping InternalParameters in step. Change handlers do three
 * jobs: they recompute the displayed actual frequencies, swap which amplitude parameters are
 * overridden between dB and volt modes, and, when asked, override the record length with one that
 * fits whole periods of the tones. DoBuildVector reads the parameters at build time and snaps each
 * tone to a whole cycle count.
 */
namespace Vector.Common
{
    using DortaTor.Csa.Evaluation.Data;
    using DortaTor.Csa.Evaluation.Data.Enumerations;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Numerics;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;
    using DortaTor.Csa.VectorGenerator;
    using DortaTor.VectorGeneration;
    using DortaTor.VectorGeneration.Generators;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa;

    /// <summary>
    /// Per-tone parameters carry a 1-based index in their names ("Frequency 2", "Attenuation 2"),
    /// and ActualFrequenciesChanged relies on that naming to pair each frequency with its actual
    /// frequency.
    /// </summary>
    public class MultiToneVector : VectorBuilderBase<ISampleData>
    {
        /// <summary>
        /// Reused by every build, so DoBuildVector clears its signal generators before adding the
        /// current tones.
        /// </summary>
        private readonly SignalBuilder generator;
        /// <summary>
        /// The lower bound of double.Epsilon keeps the rate positive, since the cycle, frequency
        /// and record length calculations all divide by it.
        /// </summary>
        private VectorParameter<double> dataRateParam = new VectorParameter<double>("Data Rate", 100000000, new VirtualRangeValidator<double>(double.Epsilon, double.MaxValue, 1, Prefixes.None, Units.Hz), Widgets.TextBlock);
        /// <summary>
        /// In dB mode the resolution sets full scale: at 16 bits the peak amplitude is floor(65535
        /// / 2) = 32767 and the display scale is 1 / 32768.
        /// </summary>
        private VectorParameter<int> resolutionParam = new VectorParameter<int>("Resolution", 16, new VirtualRangeValidator<int>(1, 64, 1, Prefixes.None, Units.Bits), Widgets.Textbox);
        private VectorParameter<bool> quantizeDataParam = new VectorParameter<bool>("Quantize Data", true, Widgets.Checkbox);
        /// <summary>
        /// Kept at 1 or more, so the division by sample count when snapping frequencies is defined;
        /// MinimizeRecordLengthChanged may override it.
        /// </summary>
        private VectorParameter<int> recordLengthParam = new VectorParameter<int>("Record Length", 16384, new VirtualRangeValidator<int>(1, int.MaxValue, 256), Widgets.Textbox);
        private VectorParameter<bool> minimizeRecordLengthParam = new VectorParameter<bool>("Minimize Record Length", false, Widgets.Checkbox);
        private VectorParameter<double> offsetParam = new VectorParameter<double>("Offset", 0.0, new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, 1.0), Widgets.Textbox);
        private VectorParameter<string> amplitudeControlParam = new VectorParameter<string>("Amplitude Control", "dB", new VirtualEnumerationValidator<string>(new[] { "dB", "V" }), Widgets.Dropdown);
        private VectorParameter<bool> unsignedDataParam = new VectorParameter<bool>("Unsigned Data", false, Widgets.Checkbox);
        private VectorParameter<bool> allowEvenCycleCountParam = new VectorParameter<bool>("Allow even cycle count", false, Widgets.Checkbox);
        private VectorParameter<bool> generateComplexDataParam = new VectorParameter<bool>("Generate Complex Data", false, Widgets.Checkbox);
        private VectorParameter<int> numberOfSineWaves = new VectorParameter<int>("Number of Sine Waves", 1, new VirtualRangeValidator<int>(1, int.MaxValue, 1), Widgets.Textbox);
        /// <summary>
        /// DoBuildVector gives every tone this same phase offset.
        /// </summary>
        private VectorParameter<int> relativePhaseParam = new VectorParameter<int>("Relative Phase", 0, new VirtualRangeValidator<int>(-180, 180, 1, Prefixes.None, Units.Degrees), Widgets.Textbox);
        /// <summary>
        /// Has no validator, so negative frequencies are accepted: their magnitude sets the cycle
        /// count and the sign is restored afterwards.
        /// </summary>
        private VectorParameter<double> firstFrequencyParam = new VectorParameter<double>("Frequency 1", 10000000, Widgets.TextBlock);
        /// <summary>
        /// Overridden from the start because ActualFrequenciesChanged computes its value from the
        /// requested frequency.
        /// </summary>
        private VectorParameter<double> actualFirstFrequencyParam = new VectorParameter<double>("Actual Frequency 1", 10000000, new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, 1, Prefixes.None, Units.Hz), Widgets.Textbox) { IsOverriden = true };
        private VectorParameter<double> firstAttenuation = new VectorParameter<double>("Attenuation 1", 0, new VirtualRangeValidator<double>(0, double.MaxValue, 1, Prefixes.None, Units.dB), Widgets.Textbox);
        /// <summary>
        /// Overridden from the start to match the default "dB" amplitude control, and
        /// AmplitudeControlChanged swaps which of attenuation and peak-to-peak is overridden.
        /// </summary>
        private VectorParameter<double> firstVoltPeakToPeak = new VectorParameter<double>("Peak To Peak Amplitude 1", 12, new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, 1.0, Prefixes.None, Units.Volts), Widgets.Textbox) { IsOverriden = true };
        /// <summary>
        /// The four stacks are parallel, so index k in each belongs to the same tone. Enumeration
        /// starts at the top, so ElementAt(0) is the highest-numbered tone and the last element is
        /// tone 1.
        /// </summary>
        private Stack<VectorParameter<double>> frequencies = new Stack<VectorParameter<double>>();
        private Stack<VectorParameter<double>> actualFrequencies = new Stack<VectorParameter<double>>();
        private Stack<VectorParameter<double>> attenuations = new Stack<VectorParameter<double>>();
        private Stack<VectorParameter<double>> voltPeakToPeaks = new Stack<VectorParameter<double>>();

        public MultiToneVector() : base()
        {
            this.generator = new SignalBuilder();

            // Seeds each stack with tone 1 so the stacks match the default of one sine wave.
            this.frequencies.Push(this.firstFrequencyParam);
            this.actualFrequencies.Push(this.actualFirstFrequencyParam);
            this.attenuations.Push(this.firstAttenuation);
            this.voltPeakToPeaks.Push(this.firstVoltPeakToPeak);

            InternalParameters.Add(dataRateParam);
            InternalParameters.Add(resolutionParam);
            InternalParameters.Add(quantizeDataParam);
            InternalParameters.Add(recordLengthParam);
            InternalParameters.Add(minimizeRecordLengthParam);
            InternalParameters.Add(amplitudeControlParam);
            InternalParameters.Add(offsetParam);
            InternalParameters.Add(relativePhaseParam);
            InternalParameters.Add(unsignedDataParam);
            InternalParameters.Add(allowEvenCycleCountParam);
            InternalParameters.Add(generateComplexDataParam);
            InternalParameters.Add(numberOfSineWaves);
            InternalParameters.Add(firstFrequencyParam);
            InternalParameters.Add(actualFirstFrequencyParam);
            InternalParameters.Add(firstAttenuation);
            InternalParameters.Add(firstVoltPeakToPeak);

            // Frequencies, data rate, record length and the even-cycle setting all feed the
            // actual-frequency display, while data rate and frequencies also feed the minimum
            // record length. Tones added later get the same two frequency handlers in
            // NumberOfSineWavesChanged.
            this.numberOfSineWaves.DataChanged += NumberOfSineWavesChanged;
            this.amplitudeControlParam.DataChanged += AmplitudeControlChanged;
            this.firstFrequencyParam.DataChanged += ActualFrequenciesChanged;
            this.dataRateParam.DataChanged += ActualFrequenciesChanged;
            this.recordLengthParam.DataChanged += ActualFrequenciesChanged;
            this.allowEvenCycleCountParam.DataChanged += ActualFrequenciesChanged;
            this.minimizeRecordLengthParam.DataChanged += MinimizeRecordLengthChanged;
            this.dataRateParam.DataChanged += MinimizeRecordLengthChanged;
            this.firstFrequencyParam.DataChanged += MinimizeRecordLengthChanged;
            IsExportable = true;
        }

        protected override ISampleData DoBuildVector()
        {
            var dataRate = this.dataRateParam.Data;
            var resolution = this.resolutionParam.Data;
            var quantize = this.quantizeDataParam.Data;
            var sampleCount = this.recordLengthParam.Data;
            var offset = this.offsetParam.Data;
            var amplitudeControl = this.amplitudeControlParam.Data;
            var relativePhase = this.relativePhaseParam.Data;
            var unsigned = this.unsignedDataParam.Data;
            var evenCyclesAllowed = this.allowEvenCycleCountParam.Data;
            var complex = this.generateComplexDataParam.Data;

            var signalGenerators = new List<AnalogSignalGenerator>();
            // Starts at the data rate and drops to the smallest snapped tone magnitude, which sets
            // the default horizontal zoom.
            double lowestFrequency = dataRate;
            // Ends up holding the amplitude of the last tone visited. Because the stacks enumerate
            // top first, that is tone 1, and the vertical zoom uses it.
            double amplitudeScalar = 0.0;

            // Relies on the stacks holding at least numberOfSineWaves entries, which
            // NumberOfSineWavesChanged keeps in step.
            for (int i = 0; i < this.numberOfSineWaves.Data; i++)
            {
                double frequency = frequencies.ElementAt(i).Data;
                var atten = attenuations.ElementAt(i).Data;
                var peakToPeak = voltPeakToPeaks.ElementAt(i).Data;

                if (amplitudeControl.EqualsIgnoreCase("dB"))
                {
                    // Half the code range, floored, is scaled by the attenuation: at 16 bits and 6
                    // dB this is 32767 × 10^(-0.3) ≈ 16423.
                    amplitudeScalar = Math.Floor((Math.Pow(2, resolution) - 1) / 2) * Math.Pow(10, -(atten / 20.0));
                }
                else
                {
                    // In volt mode the peak amplitude is half the peak-to-peak value, so the
                    // default 12 V gives 6.
                    amplitudeScalar = peakToPeak / 2;
                }

                // Whole cycles that fit in the record: 10 MHz × 16384 / 100 MHz = 1638.4, floored
                // to 1638.
                var cycles = Math.Floor((Math.Abs(frequency) * sampleCount) / dataRate);

                // An even count, including zero, is raised by one unless even counts are allowed,
                // so 1638 becomes 1639 and a 0 Hz tone becomes one cycle.
                if (!evenCyclesAllowed && cycles % 2 == 0)
                {
                    cycles++;
                }

                // Snaps the tone to a whole number of cycles: 1639 × 100 MHz / 16384 =
                // 10,003,662.109375 Hz.
                var actualFrequency = (cycles * dataRate) / sampleCount;

                // Compared before the sign is restored, so the lowest frequency is chosen by
                // magnitude.
                if (actualFrequency < lowestFrequency)
                {
                    lowestFrequency = actualFrequency;
                }

                if (frequency < 0)
                {
                    actualFrequency = -actualFrequency;
                }

                signalGenerators.Add(new SineWave()
                {
                    FrequencyHz = actualFrequency,
                    AmplitudeScalar = amplitudeScalar,
                    PhaseOffsetDegrees = relativePhase,
                });
            }

            double builderOffset;

            if (amplitudeControl.EqualsIgnoreCase("dB"))
            {
                // In unsigned dB mode the user offset gets half the code range added, unfloored,
                // which is 32767.5 at 16 bits.
                builderOffset = offset + ((unsigned) ? ((Math.Pow(2, resolution) - 1) / 2) : 0);
            }
            else
            {
                // Volt mode never adds the mid-scale shift, and AmplitudeControlChanged also
                // overrides Unsigned Data to false in that mode.
                builderOffset = offset;
            }

            generator.ClearSignalGenerators();
            generator.SetSampleRateHz(dataRate).SetIsComplex(complex).SetOffset(builderOffset);
            signalGenerators.ForEach(s => generator.AddSignalGenerator(s));

            // Samples are described as 4-byte floating point here, and quantizing replaces Format
            // below. A DisplayScale of 1 / 2^(resolution - 1) maps full-scale codes to about ±1.
            DataMetaInformation metaInformation = new DataMetaInformation
            {
                IsComplex = complex,
                Resolution = resolution,
                Format = BinaryNumberFormat.FloatingPoint,
                BytesPerSample = 4,
                SourceId = 0,
                SourcePathType = SourcePathType.None,
                SourcePath = this.GetPath(),
                SampleCount = sampleCount,
                DisplayScale = 1 / Math.Pow(2, resolution - 1),
                DisplayOffset = 0
            };
            metaInformation["DefaultXZoomStart"] = 0d;
            // The default view spans 1000 periods of the lowest tone. If a tone snaps to zero
            // Hz the view spans the whole record instead.
            metaInformation["DefaultXZoomEnd"] = lowestFrequency > 0 ? 1000 / lowestFrequency : sampleCount / dataRate;
            // The vertical zoom leaves 20% headroom around the offset but uses only tone 1's
            // amplitude.
            metaInformation["DefaultYZoomStart"] = builderOffset - amplitudeScalar * 1.2;
            metaInformation["DefaultYZoomEnd"] = builderOffset + amplitudeScalar * 1.2;

            // The cast to uint is safe from sign loss because the record length validator keeps
            // the value at 1 or more.
            var samples = generator.BuildAnalogSignal((uint)sampleCount).Samples;
            ISampleData vectorData;
            if (complex)
            {
                vectorData = new ComplexSampleData(metaInformation, samples, (decimal)dataRate);
            }
            else
            {
                vectorData = new SampleData(metaInformation, samples, (decimal)dataRate);
            }

            // Quantizing is lazy: the rounding delegate is attached along with new metadata rather
            // than applied to the samples here.
            if (quantize)
            {
                SampleConverter conversion = (convertFrom, convertFromInfo, convertToInfo) =>
                {
                    // Math.Round sends midpoints to the even neighbour, so 32767.5 becomes 32768;
                    // the two metadata arguments are not used.
                    return convertFrom.Select(realValue => Math.Round(realValue));
                };

                // Copies the metadata and changes only the format, to unsigned or signed integers.
                metaInformation = new DataMetaInformation(metaInformation)
                {
                    Format = (unsigned) ? BinaryNumberFormat.Unsigned : BinaryNumberFormat.Signed
                }; 

                if (complex)
                {
                    (vectorData as IComplexSampleData).ApplyLazyComplexConversion(metaInformation, conversion);
                }
                else
                {
                    vectorData.ApplyLazyConversion(metaInformation, conversion);
                }
            }

            return vectorData;
        }

        /// <summary>
        /// Grows or shrinks all four stacks to match Number of Sine Waves, taking the frequency
        /// stack's count as the current count for all of them.
        /// </summary>
        private void NumberOfSineWavesChanged(object sender, DeviceDataChangedEventArgs e)
        {
            var currentNumber = this.frequencies.Count;
            var newNumber = this.numberOfSineWaves.Data;

            if (currentNumber == newNumber)
            {
                return;
            }

            if (newNumber > currentNumber)
            {
                // New tones follow the current mode, so a new attenuation is overridden in volt
                // mode and a new peak-to-peak in dB mode, matching AmplitudeControlChanged.
                var isDecibels = amplitudeControlParam.Data.EqualsIgnoreCase("dB");

                // Numbering continues from the current count, so growing from 2 to 4 adds tones 3
                // and 4.
                for (int i = currentNumber + 1; i <= newNumber; i++)
                {
                    var freq = new VectorParameter<double>($"Frequency {i}", 10000000, Widgets.TextBlock);
                    this.frequencies.Push(freq);
                    InternalParameters.Add(freq);

                    var actualFreq = new VectorParameter<double>($"Actual Frequency {i}", 10000000,
                        new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, 1, Prefixes.None, Units.Hz), Widgets.Textbox)
                    {
                        IsOverriden = true
                    };
                    this.actualFrequencies.Push(actualFreq);
                    InternalParameters.Add(actualFreq);

                    var atten = new VectorParameter<double>($"Attenuation {i}", 0,
                        new VirtualRangeValidator<double>(0, double.MaxValue, 1, Prefixes.None, Units.dB), Widgets.Textbox)
                    {
                        IsOverriden = !isDecibels
                    };
                    this.attenuations.Push(atten);
                    InternalParameters.Add(atten);

                    var vppf = new VectorParameter<double>($"Peak To Peak Amplitude {i}", 12,
                        new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, 1.0, Prefixes.None, Units.Volts), Widgets.Textbox)
                    {
                        IsOverriden = isDecibels
                    };
                    this.voltPeakToPeaks.Push(vppf);
                    InternalParameters.Add(vppf);

                    // A new tone's actual frequency keeps its 10 MHz default until one of the
                    // frequency handlers next runs.
                    freq.DataChanged += ActualFrequenciesChanged;
                    freq.DataChanged += MinimizeRecordLengthChanged;
                }
            }
            else
            {
                // Popping removes the highest-numbered tones first, so shrinking from 4 to 2 drops
                // tones 4 and 3.
                for (int i = 0; i < currentNumber - newNumber; i++)
                {
                    var voltPeak = voltPeakToPeaks.Pop();
                    this.InternalParameters.Remove(voltPeak.UniqueId);

                    var atten = attenuations.Pop();
                    this.InternalParameters.Remove(atten.UniqueId);

                    var actualFreq = actualFrequencies.Pop();
                    this.InternalParameters.Remove(actualFreq.UniqueId);

                    var freq = frequencies.Pop();
                    // Detaching the handlers stops a removed frequency from triggering
                    // recomputation.
                    freq.DataChanged -= ActualFrequenciesChanged;
                    freq.DataChanged -= MinimizeRecordLengthChanged;
                    this.InternalParameters.Remove(freq.UniqueId);
                }
            }
        }

        /// <summary>
        /// Passes the amplitude set that DoBuildVector ignores in the chosen mode to
        /// ApplyParameterOverrides with its current values, and removes overrides from the set it
        /// uses.
        /// </summary>
        private void AmplitudeControlChanged(object sender, DeviceDataChangedEventArgs e)
        {
            var newControl = this.amplitudeControlParam.Data;

            if (newControl.EqualsIgnoreCase("dB"))
            {
                // Unsigned Data is released in dB mode, the only mode where it adds the mid-scale
                // offset.
                this.RemoveParameterOverrides(this.attenuations.Select(a => a.Name).Concat(new[] { unsignedDataParam.Name }));
                this.ApplyParameterOverrides(new StringKeyDictionary<string>(this.voltPeakToPeaks.ToDictionary(v => v.Name, v => v.Data.ToString())));
            }
            else
            {
                this.RemoveParameterOverrides(this.voltPeakToPeaks.Select(v => v.Name));
                var overrideThese = this.attenuations.ToDictionary(a => a.Name, a => a.Data.ToString());
                // Volt mode also overrides Unsigned Data with "False".
                overrideThese.Add(unsignedDataParam.Name, false.ToString());
                this.ApplyParameterOverrides(new StringKeyDictionary<string>(overrideThese));
            }
        }

        /// <summary>
        /// Recomputes every Actual Frequency entry, not just the one that changed, on any change to
        /// a frequency, the data rate, the record length or the even-cycle setting.
        /// </summary>
        private void ActualFrequenciesChanged(object sender, DeviceDataChangedEventArgs e)
        {
            double dataRate = dataRateParam.Data;
            int sampleCount = recordLengthParam.Data;
            bool evenCyclesAllowed = allowEvenCycleCountParam.Data;

            foreach (var freqParam in frequencies)
            {
                // Removing the 10 characters of "Frequency " leaves the tone index, so "Frequency
                // 3" gives "3".
                var freqIndex = freqParam.Name.Remove(0, 10);

                var cycles = Math.Floor((Math.Abs(freqParam.Data) * sampleCount) / dataRate);

                if (!evenCyclesAllowed && cycles % 2 == 0)
                {
                    cycles++;
                }

                // Pairs the entries by name, not by stack position.
                var actualFreq = actualFrequencies.FirstOrDefault(f => f.Name.EqualsIgnoreCase($"Actual Frequency {freqIndex}"));
                if (actualFreq != null)
                {
                    // The sign that Math.Abs dropped is restored only for negative frequencies,
                    // as in DoBuildVector. The division step must match DoBuildVector, so the displayed
                    // actual frequency equals the generated one.
                    actualFreq.Data = (freqParam.Data < 0 ? -1 : 1) * (cycles * dataRate) / sampleCount;
                }
            }
        }

        /// <summary>
        /// When enabled, overrides the record length with the least common multiple of each tone's
        /// period in samples (rounded up) and allows even cycle counts.
        /// </summary>
        private void MinimizeRecordLengthChanged(object sender, DeviceDataChangedEventArgs e)
        {
            if (this.minimizeRecordLengthParam.Data)
            {
                double dataRate = this.dataRateParam.Data;
                // 0 Hz tones are skipped because they would divide by zero and fit any record
                // length.
                var nonZeroFrequencies = frequencies.Where(f => f.Data != 0);
                // Samples per period, rounded up: at 100 MHz a 10 MHz tone gives 10 and a 3 MHz
                // tone gives ceil(33.3) = 34.
                var denominators = nonZeroFrequencies.Select(f => (long)Math.Ceiling(dataRate / Math.Abs(f.Data))).ToArray(nonZeroFrequencies.Count());

                long minimumPoints;

                if (denominators.Length == 0)
                {
                    // With no non-zero tones any length fits, so the smallest allowed length, 1,
                    // is used.
                    minimumPoints = 1;
                }
                else
                {
                    // Folds the least common multiple over all periods: LCM(10, 34) = 170, which
                    // fits exactly 17 cycles of 10 MHz.
                    minimumPoints = denominators[0];

                    for (int i = 1; i < denominators.Length; i++)
                    {
                        minimumPoints = Common.FindLeastCommonMultiple(minimumPoints, denominators[i]);
                    }
                }

                // Even counts must be allowed because an exact fit can need them. With 10 MHz and
                // 20 MHz at 100 MHz the length is 10, giving 2 cycles of 20 MHz, which odd forcing
                // would turn into 3 cycles, or 30 MHz.
                this.ApplyParameterOverrides(new StringKeyDictionary<string>()
                {
                    { this.recordLengthParam.Name, minimumPoints.ToString() },
                    { this.allowEvenCycleCountParam.Name, true.ToString() },
                });
            }
            else if (this.recordLengthParam.IsOverriden)
            {
                // Runs only when minimizing is off and the record length is still overridden, and
                // releases both the record length and the even-cycle setting.
                this.RemoveParameterOverrides(new string[] { this.recordLengthParam.Name, this.allowEvenCycleCountParam.Name });
            }
        }
    }
}

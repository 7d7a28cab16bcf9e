/*
 * Builds a single-tone sample vector from a set of user-edited parameters. The constructor
 * registers the parameters and hooks change handlers that keep derived values in step while the
 * user edits: the displayed actual frequency, the minimized record length, and which amplitude
 * parameters are overridden. DoBuildVector reads the parameters and snaps the tone to a whole
 * number of cycles in the record. It gets the waveform generator from the subclass through
 * GetSignalGenerator, generates the samples and wraps them as real or complex data, optionally
 * with a lazy rounding conversion. The cycle-count rule appears in both DoBuildVector and
 * ActualFrequencyChanging, so the two must be changed together.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using System;
using System.Linq;
using DortaTor.Csa.VectorGenerator;
using DortaTor.VectorGeneration;

namespace Vector.Common
{
    /// <summary>
    /// Subclasses supply only the waveform shape through GetSignalGenerator. Sizing, scaling,
    /// metadata and quantization all happen here.
    /// </summary>
    public abstract class BasicVectorBase : VectorBuilderBase<ISampleData>
    {
        #region Fields

        /// <summary>
        /// One builder is reused for every build, and its generator list is cleared at the start of
        /// each build.
        /// </summary>
        private readonly SignalBuilder generator;

        /// <summary>
        /// The lower bound of double.Epsilon keeps the rate strictly positive, because it is used
        /// as a divisor in the cycle and record-length calculations.
        /// </summary>
        private VectorParameter<double> dataRateParam = new VectorParameter<double>("Data Rate", 100E6,
            new VirtualRangeValidator<double>(double.Epsilon, double.MaxValue, 1, Prefixes.None, Units.Hz),
            Widgets.EngineeringTextBox);

        private VectorParameter<double> desiredFrequencyParam =
            new VectorParameter<double>("Desired Frequency", 10E6, Widgets.EngineeringTextBox);

        /// <summary>
        /// DoBuildVector does not read this value; it recomputes the frequency itself. The change
        /// handlers below only write this parameter for display.
        /// </summary>
        private VectorParameter<double> actualFrequencyParam = new VectorParameter<double>("Actual Frequency", 10E6,
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, 1, Prefixes.None, Units.Hz),
            Widgets.NumericUpDown) {IsOverriden = true};

        /// <summary>
        /// The resolution sets the full-scale code range through 2^resolution, so its maximum of 64
        /// bits bounds those powers.
        /// </summary>
        private VectorParameter<int> resolutionParam = new VectorParameter<int>("Resolution", 16,
            new VirtualRangeValidator<int>(1, 64, 1, Prefixes.None, Units.Bits),
            Widgets.NumericUpDown);

        private VectorParameter<bool> quantizeDataParam = new VectorParameter<bool>("Quantize Data", true);

        /// <summary>
        /// The minimum of 1 keeps the record length usable as a divisor and as the uint sample
        /// count.
        /// </summary>
        private VectorParameter<int> recordLengthParam = new VectorParameter<int>("Record Length", 16384,
            new VirtualRangeValidator<int>(1, int.MaxValue, 256), Widgets.NumericUpDown);

        private VectorParameter<bool> minimizeRecordLengthParam =
            new VectorParameter<bool>("Minimize Record Length", false);

        private VectorParameter<double> offsetParam = new VectorParameter<double>("Offset", 0,
            new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, 1), Widgets.NumericUpDown);

        private VectorParameter<string> amplitudeControlParam = new VectorParameter<string>("Amplitude Control", "dB",
            new VirtualEnumerationValidator<string>(new[] { "dB", "V" }), Widgets.Enumeration);

        private VectorParameter<double> dBAttenuationParam = new VectorParameter<double>("Attenuation", 0,
            new VirtualRangeValidator<double>(0, double.MaxValue, 1, Prefixes.None, Units.dBFS),
            Widgets.NumericUpDown);

        /// <summary>
        /// This parameter starts overridden to match the default "dB" mode, in which
        /// AmplitudeControlChanged overrides it.
        /// </summary>
        private VectorParameter<double> voltPeakToPeakAmplitudeParam = new VectorParameter<double>(
            "Peak To Peak Amplitude", 12, new VirtualRangeValidator<double>(double.MinValue, double.MaxValue, 1,
                Prefixes.None, Units.Volts), Widgets.NumericUpDown) {IsOverriden = true};

        /// <summary>
        /// The phase is in degrees and is passed unchanged to GetSignalGenerator.
        /// </summary>
        private VectorParameter<int> relativePhaseParam = new VectorParameter<int>("Relative Phase", 0,
            new VirtualRangeValidator<int>(-180, 180, 1, Prefixes.None, Units.Degrees),
            Widgets.NumericUpDown);

        private VectorParameter<bool> unsignedDataParam = new VectorParameter<bool>("Unsigned Data", false);

        private VectorParameter<bool> allowEvenCycleCountParam =
            new VectorParameter<bool>("Allow even cycle count", false);

        private VectorParameter<bool> generateComplexDataParam =
            new VectorParameter<bool>("Generate Complex Data", false);

        #endregion

        #region Constructor

        public BasicVectorBase()
        {
            generator = new SignalBuilder();

            InternalParameters.Add(dataRateParam);
            InternalParameters.Add(desiredFrequencyParam);
            InternalParameters.Add(actualFrequencyParam);
            InternalParameters.Add(resolutionParam);
            InternalParameters.Add(quantizeDataParam);
            InternalParameters.Add(recordLengthParam);
            InternalParameters.Add(minimizeRecordLengthParam);
            InternalParameters.Add(amplitudeControlParam);
            InternalParameters.Add(dBAttenuationParam);
            InternalParameters.Add(voltPeakToPeakAmplitudeParam);
            InternalParameters.Add(offsetParam);
            InternalParameters.Add(relativePhaseParam);
            InternalParameters.Add(unsignedDataParam);
            InternalParameters.Add(allowEvenCycleCountParam);
            InternalParameters.Add(generateComplexDataParam);

            amplitudeControlParam.DataChanged += AmplitudeControlChanged;

            // A change to the data rate or desired frequency runs ActualFrequencyChanging first
            // and MinimizeRecordLengthChanged second. When minimizing is on, the second handler's
            // actual frequency therefore replaces the first one's.
            dataRateParam.DataChanged += ActualFrequencyChanging;
            desiredFrequencyParam.DataChanged += ActualFrequencyChanging;
            recordLengthParam.DataChanged += ActualFrequencyChanging;
            allowEvenCycleCountParam.DataChanged += ActualFrequencyChanging;
            minimizeRecordLengthParam.DataChanged += MinimizeRecordLengthChanged;
            dataRateParam.DataChanged += MinimizeRecordLengthChanged;
            desiredFrequencyParam.DataChanged += MinimizeRecordLengthChanged;

            IsExportable = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The build uses the current parameter values; the amplitude mode decides whether the
        /// values are codes or volts.
        /// </summary>
        protected override ISampleData DoBuildVector()
        {
            double dataRate = dataRateParam.Data;
            double desiredFreq = desiredFrequencyParam.Data;
            int resolution = resolutionParam.Data;
            bool quantizeData = quantizeDataParam.Data;
            int recordLength = recordLengthParam.Data;
            double offset = offsetParam.Data;
            string amptempControl = amplitudeControlParam.Data;
            double dBAttenuation = dBAttenuationParam.Data;
            double voltPeakAmp = voltPeakToPeakAmplitudeParam.Data;
            int phaseOffset = relativePhaseParam.Data;
            bool unsigned = unsignedDataParam.Data;
            bool allowEvenCycleCount = allowEvenCycleCountParam.Data;
            bool createComplexData = generateComplexDataParam.Data;

            double amplitude;
            double sigOffset;

            if (amptempControl.EqualsIgnoreCase("dB"))
            {
                // The amplitude is half the code span, attenuated in dB. For example, 16 bits
                // gives floor(65535 / 2) = 32767, and 6 dB multiplies it by about 0.501, giving
                // about 16422.
                amplitude = Math.Floor((Math.Pow(2, resolution) - 1) / 2) * Math.Pow(10, -dBAttenuation / 20);
                // Unsigned data is shifted to mid-scale, which for 16 bits adds 32767.5 to the
                // user offset.
                sigOffset = offset + (unsigned ? (Math.Pow(2, resolution) - 1) / 2 : 0);
            }
            else
            {
                // In volts mode the unsigned flag is ignored here, and AmplitudeControlChanged
                // forces it to false.
                amplitude = voltPeakAmp / 2;
                sigOffset = offset;
            }

            // The tone is snapped to a whole number of cycles in the record, and to an odd number
            // unless even counts are allowed. For example, 10 MHz at 100 MHz with 16384 samples
            // gives floor(1638.4) = 1638, which is even, so it becomes 1639.
            double actualCyclesDouble = Math.Floor(Math.Abs(desiredFreq) * recordLength / dataRate);
            if (!allowEvenCycleCount && actualCyclesDouble % 2 == 0)
            {
                actualCyclesDouble += 1;
            }

            // Continuing the example, 1639 × 100e6 / 16384 gives about 10.0037 MHz. A zero desired
            // frequency still gives one cycle here, but the Math.Sign factor below turns the
            // generated frequency back to 0.
            double actualFreq = actualCyclesDouble * dataRate / recordLength;

            // Generators from earlier builds are removed so they are not summed into this signal.
            generator.ClearSignalGenerators();
            AnalogSignalGenerator analogSignalGenerator =
                GetSignalGenerator(Math.Sign(desiredFreq) * actualFreq, amplitude, phaseOffset);

            // Coherency is not enforced by the builder because the cycle count has already been
            // fixed above.
            generator.SetSampleRateHz(dataRate).SetCoherency(SignalCoherency.NoCoherencyEnforced).SetIsComplex(createComplexData)
                .SetOffset(sigOffset).AddSignalGenerator(analogSignalGenerator);

            // The metadata first describes the raw doubles. For example, DisplayScale for 16 bits
            // is 1 / 32768.
            DataMetaInformation metaInformation = new DataMetaInformation()
            {
                IsComplex = createComplexData,
                Resolution = resolution,
                // Real values (codes or volts, unsigned data offset to mid-scale) until quantized to whole codes below.
                Format = BinaryNumberFormat.FloatingPoint,
                BytesPerSample = 4,
                SourceId = 0,
                SourcePathType = SourcePathType.Context,
                SourcePath = this.GetPath(),
                SampleCount = recordLength,
                DisplayScale = 1 / Math.Pow(2, resolution - 1),
                DisplayOffset = 0
            };

            // The zoom hints use seconds on X and signal units on Y.
            metaInformation["DefaultXZoomStart"] = 0.0;
            // The default X view spans 1000 periods of the actual tone. If the actual frequency is
            // 0, the view spans the whole record instead.
            metaInformation["DefaultXZoomEnd"] = actualFreq > 0 ? 1000.0 / actualFreq : recordLength / dataRate;
            // The Y view leaves a 20% margin above and below the peak, centred on the applied
            // offset.
            metaInformation["DefaultYZoomStart"] = sigOffset - amplitude * 1.2;
            metaInformation["DefaultYZoomEnd"] = sigOffset + amplitude * 1.2;

            // The sample count comes from the record-length validator, which keeps it at least 1,
            // so the cast to uint does not wrap.
            double[] generatedSamples = generator.BuildAnalogSignal((uint) recordLength).Samples;

            ISampleData outputVector;

            if (createComplexData)
            {
                outputVector = new ComplexSampleData(metaInformation, generatedSamples, (decimal) dataRate);
            }
            else
            {
                outputVector = new SampleData(metaInformation, generatedSamples, (decimal) dataRate);
            }

            // Quantizing is applied lazily as a conversion, so the floating-point samples stay as
            // generated.
            if (quantizeData)
            {
                // Math.Round with its default midpoint mode rounds halves to even, so 2.5 becomes
                // 2 and 3.5 becomes 4.
                SampleConverter quantizeToInt = (convertFrom, convertFromInfo, convertToInfo) =>
                    convertFrom.Select(realValue => Math.Round(realValue));

                // The integer format is set on a new metadata object, so the object already given
                // to the sample data is not changed.
                metaInformation = new DataMetaInformation(metaInformation);

                metaInformation.Format = (unsigned)
                    ? BinaryNumberFormat.Unsigned
                    : BinaryNumberFormat.TwosComplement;

                // Complex data uses the complex conversion call on the same rounding lambda.
                if (createComplexData)
                {
                    (outputVector as IComplexSampleData).ApplyLazyComplexConversion(metaInformation, quantizeToInt);
                }
                else
                {
                    outputVector.ApplyLazyConversion(metaInformation, quantizeToInt);
                }
            }

            return outputVector;
        }

        /// <summary>
        /// Returns the generator for one tone, given a signed frequency in Hz, an amplitude in
        /// codes or volts, and a phase in degrees.
        /// </summary>
        protected abstract AnalogSignalGenerator GetSignalGenerator(double frequency, double amplitude,
            double phase);

        /// <summary>
        /// Swaps which amplitude parameters are locked. The inactive mode's parameters are
        /// overridden at their current values, so they return unchanged when the user switches
        /// back.
        /// </summary>
        private void AmplitudeControlChanged(object sender, DeviceDataChangedEventArgs e)
        {
            string amplitudeControl = amplitudeControlParam.Data;

            if (amplitudeControl.EqualsIgnoreCase("dB"))
            {
                RemoveParameterOverrides(new[] {dBAttenuationParam.Name, unsignedDataParam.Name});

                StringKeyDictionary<string> newOverrides = new StringKeyDictionary<string>();

                newOverrides.Add(voltPeakToPeakAmplitudeParam.Name,
                    voltPeakToPeakAmplitudeParam.Data.ToString());

                this.ApplyParameterOverrides(newOverrides);
            }
            else
            {
                RemoveParameterOverrides(new[] {voltPeakToPeakAmplitudeParam.Name});

                StringKeyDictionary<string> newOverrides = new StringKeyDictionary<string>();

                newOverrides.Add(dBAttenuationParam.Name, dBAttenuationParam.Data.ToString());
                // Unsigned is forced off in volts mode because the mid-scale shift only applies to
                // code amplitudes.
                newOverrides.Add(unsignedDataParam.Name, false.ToString());

                this.ApplyParameterOverrides(newOverrides);
            }
        }

        /// <summary>
        /// Mirrors the cycle calculation in DoBuildVector so that the displayed actual frequency
        /// matches what a build will produce.
        /// </summary>
        private void ActualFrequencyChanging(object sender, DeviceDataChangedEventArgs e)
        {
            double dataRate = dataRateParam.Data;
            double desiredFreq = desiredFrequencyParam.Data;
            int recordLength = recordLengthParam.Data;
            bool allowEvenCycleCount = allowEvenCycleCountParam.Data;

            double actualCyclesDouble = Math.Floor(Math.Abs(desiredFreq) * recordLength / dataRate);
            if (!allowEvenCycleCount && actualCyclesDouble % 2 == 0)
            {
                actualCyclesDouble += 1;
            }

            // The sign of the desired frequency is restored after the magnitude-based cycle count.
            actualFrequencyParam.Data = Math.Sign(desiredFreq) * actualCyclesDouble * dataRate / recordLength;
        }

        /// <summary>
        /// When minimizing is on, the record length is set to one period of the desired tone. For
        /// example, 100 MHz / 30 MHz = 3.33, which rounds up to 4 samples and an actual frequency
        /// of 25 MHz.
        /// </summary>
        private void MinimizeRecordLengthChanged(object sender, DeviceDataChangedEventArgs e)
        {
            if (minimizeRecordLengthParam.Data)
            {
                double dataRate = dataRateParam.Data;
                double desiredFreq = Math.Abs(desiredFrequencyParam.Data);

                int recordLength;

                if (desiredFreq == 0)
                {
                    // A zero frequency has no period, so a single sample is used.
                    recordLength = 1;
                }
                else
                {
                    recordLength = (int) Math.Ceiling(dataRate / desiredFreq);
                }

                StringKeyDictionary<string> newOverrides = new StringKeyDictionary<string>();

                newOverrides.Add(recordLengthParam.Name, recordLength.ToString());

                // The record length is applied as an override, which locks it while minimizing is
                // on.
                this.ApplyParameterOverrides(newOverrides);

                // This assumes exactly one cycle, which is odd and so agrees with the odd-cycle
                // rule.
                actualFrequencyParam.Data = Math.Sign(desiredFrequencyParam.Data) * dataRate / recordLength;
            }
            else
            {
                // The override is removed only if one was applied, so turning minimizing off frees
                // the record length again.
                if (recordLengthParam.IsOverriden)
                {
                    RemoveParameterOverrides(new[] {recordLengthParam.Name});
                }
            }
        }

        #endregion
    }
}

/*
 * Produces a Gaussian or uniform white-noise sample record from user-facing parameters, optionally
 * quantized to integer codes. The constructor registers every parameter and subscribes to changes
 * of the amplitude mode. DoBuildVector reads all parameters and derives amplitude and offset from
 * the mode. It then drives the shared SignalBuilder, wraps the samples as real or complex sample
 * data and, if quantizing, attaches a rounding conversion. AmplitudeControlChanged switches which
 * amplitude parameters are overridden whenever the mode changes between dB and V.
 */
namespace Vector.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;

    using DortaTor.Csa;
    using DortaTor.Csa.Evaluation.Data;
    using DortaTor.Csa.Evaluation.Data.Enumerations;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Numerics;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;
    using DortaTor.Csa.VectorGenerator;
    using DortaTor.VectorGeneration;
    using DortaTor.VectorGeneration.Generators;

    /// <summary>
    /// Creates a Gaussian or uniform noise signal.
    /// </summary>
    /// <seealso cref="VectorBuilderBase{ISampleData}" />
    public class NoiseVector : VectorBuilderBase<ISampleData>
    {
        /// <summary>
        /// One builder is reused for every build, so DoBuildVector must clear its signal generators
        /// before adding a new one.
        /// </summary>
        private readonly SignalBuilder generator;
        private VectorParameter<double> dataRateParam = new ("Data Rate", 100000000, Widgets.EngineeringTextBox);
        private VectorParameter<int> resolutionParam = new ("Resolution", 16, new VirtualRangeValidator<int>(1, 64, 1, Prefixes.None, Units.Bits), Widgets.Slider);
        private VectorParameter<bool> quantizeDataParam = new ("Quantize Data", true);
        /// <summary>
        /// Record length is at least 0 with a step of 256, which keeps the later cast to uint
        /// non-negative.
        /// </summary>
        private VectorParameter<int> recordLengthParam = new ("Record Length", 16384, new VirtualRangeValidator<int>(0, int.MaxValue, 256), Widgets.Slider);
        private VectorParameter<string> amplitudeControlParam = new ("Amplitude Control", "dB", new VirtualEnumerationValidator<string>(new[] { "dB", "V" }), Widgets.DropDownListBox);
        private VectorParameter<double> dBAttenuationParam = new ("Attenuation", 0.0, new VirtualRangeValidator<double>(0.0, double.MaxValue, 1.0, Prefixes.None, Units.dB), Widgets.Slider);
        /// <summary>
        /// Starts overridden to match the default "dB" mode, because AmplitudeControlChanged runs
        /// only when the mode changes, not at construction.
        /// </summary>
        private VectorParameter<double> voltPeakToPeakAmplitudeParam = new ("Peak To Peak Amplitude", 12.0, new VirtualRangeValidator<double>(-double.MaxValue, double.MaxValue, 1.0, Prefixes.None, Units.Volts), Widgets.Slider) { IsOverriden = true };
        private VectorParameter<double> offsetParam = new ("Offset", 0.0, new VirtualRangeValidator<double>(-double.MaxValue, double.MaxValue, 1.0), Widgets.Slider);
        private VectorParameter<bool> generateComplexDataParam = new ("Generate Complex Data", false);
        private VectorParameter<bool> unsignedDataParam = new ("Unsigned Data", false);
        private VectorParameter<string> noiseTypeParam = new ("Noise Type", "Gaussian", new VirtualEnumerationValidator<string>(new[] { "Gaussian", "Uniform" }), Widgets.DropDownListBox);

        /// <summary>
        /// Initializes a new instance of the <see cref="NoiseVector"/> class.
        /// </summary>
        public NoiseVector()
        {
            this.generator = new SignalBuilder();
            this.InternalParameters.Add(this.dataRateParam);
            this.InternalParameters.Add(this.resolutionParam);
            this.InternalParameters.Add(this.quantizeDataParam);
            this.InternalParameters.Add(this.recordLengthParam);
            this.InternalParameters.Add(this.amplitudeControlParam);
            this.InternalParameters.Add(this.dBAttenuationParam);
            this.InternalParameters.Add(this.voltPeakToPeakAmplitudeParam);
            this.InternalParameters.Add(this.offsetParam);
            this.InternalParameters.Add(this.generateComplexDataParam);
            this.InternalParameters.Add(this.unsignedDataParam);
            this.InternalParameters.Add(this.noiseTypeParam);

            // The handler runs only on later changes, so the initial override state must come from
            // the field initializers.
            this.amplitudeControlParam.DataChanged += this.AmplitudeControlChanged;

            this.IsExportable = true;
        }

        /// <summary>
        /// Actually builds the vector.
        /// </summary>
        /// <returns>
        /// An object representing the data that was created.
        /// </returns>
        protected override ISampleData DoBuildVector()
        {
            // Get parameters
            double dataRate = this.dataRateParam.Data;
            var resolution = this.resolutionParam.Data;
            var quantizeData = this.quantizeDataParam.Data;
            var recordLength = this.recordLengthParam.Data;
            var amplitudeControlString = this.amplitudeControlParam.Data;
            var attenuation = this.dBAttenuationParam.Data;
            var peakAmplitude = this.voltPeakToPeakAmplitudeParam.Data;
            var offset = this.offsetParam.Data;
            var unsignedData = this.unsignedDataParam.Data;
            var noiseType = this.noiseTypeParam.Data;
            var generateComplexData = this.generateComplexDataParam.Data;

            // Determine amplitude
            double amplitude;
            if (amplitudeControlString.EqualsIgnoreCase("dB"))
            {
                // In dB mode the amplitude is full scale in codes scaled by the attenuation. For
                // example, resolution 16 with 0 dB gives 65535, and 6.02 dB gives roughly 32767.
                amplitude = Math.Floor(Math.Pow(2, resolution) - 1) * Math.Pow(10, -attenuation / 20.0);
                // Unsigned data is shifted up by half scale plus 0.5 on top of the user offset.
                // For example, resolution 16 adds 32768.5.
                offset += unsignedData ? Math.Pow(2, resolution) / 2 + 0.5 : 0.0;
            }
            else
            {
                // In V mode the peak-to-peak volts are used directly as the scalar, and the
                // unsigned setting does not change the offset.
                amplitude = peakAmplitude;
            }

            // Generate signal

            AnalogSignalGenerator signalGenerator;
            if (noiseType.EqualsIgnoreCase("Gaussian"))
            {
                // Fixed, distinct in-phase and quadrature seeds mean every build starts from the
                // same seeds rather than fresh random ones.
                signalGenerator = new GaussianWhiteNoise { AmplitudeScalar = amplitude, InPhaseSeed = 42, QuadratureSeed = 88 };
            }
            else if (noiseType.EqualsIgnoreCase("Uniform"))
            {
                signalGenerator = new UniformWhiteNoise { AmplitudeScalar = amplitude, InPhaseSeed = 42, QuadratureSeed = 88 };
            }
            else
            {
                // Reached only if the noise type is neither "Gaussian" nor "Uniform", compared
                // without regard to case.
                throw new InvalidOperationException("Unknown noise type : " + noiseType);
            }

            // Without this, generators from earlier builds would stay on the reused builder and be
            // combined with the new one.
            this.generator.ClearSignalGenerators();
            // The sample rate, complex flag and offset are applied before the generator is added
            // and the record is built.
            var data = this.generator.SetSampleRateHz(dataRate)
                .SetIsComplex(generateComplexData)
                .SetOffset(offset)
                .AddSignalGenerator(signalGenerator)
                .BuildAnalogSignal((uint)recordLength).Samples;

            // Put signal into SampleData object
            var info = new DataMetaInformation
            {
                IsComplex = generateComplexData,
                Resolution = resolution,
                Format = BinaryNumberFormat.FloatingPoint,
                BytesPerSample = 4,
                SourceId = 0,
                SourcePathType = SourcePathType.Context,
                SourcePath = this.GetPath(),
                SampleCount = recordLength,
                DisplayScale = 1.0 / Math.Pow(2.0, resolution - 1),
                DisplayOffset = 0.0
            };

            // The metadata first describes 4-byte floating-point samples. DisplayScale
            // 1/2^(resolution-1), for example 1/32768 at resolution 16, maps ±32768 codes to ±1.
            ISampleData sampleData;
            if (generateComplexData)
            {
                // Complex and real data need different wrappers. The quantization branch below
                // relies on this choice when it casts to IComplexSampleData.
                sampleData = new ComplexSampleData(info, data, (decimal)dataRate);
            }
            else
            {
                sampleData = new SampleData(info, data, (decimal)dataRate);
            }

            // Force quantization, if requested
            if (quantizeData)
            {
                // Rounds each value to the nearest integer. Math.Round with no mode rounds
                // midpoints to even, so 2.5 becomes 2.
                SampleConverter convert = (IEnumerable<double> convertFrom, IDataMetaInformation convertFromInfo, IDataMetaInformation convertToInfo) =>
                {
                    return convertFrom.Select(realValue => Math.Round(realValue));
                };

                // A copy of the metadata that marks the rounded values as unsigned or two's
                // complement integers, depending on the unsigned setting.
                info = new DataMetaInformation(info) { Format = unsignedData ? BinaryNumberFormat.Unsigned : BinaryNumberFormat.TwosComplement };

                if (generateComplexData)
                {
                    ((IComplexSampleData)sampleData).ApplyLazyComplexConversion(info, convert);
                }
                else
                {
                    // The conversion is attached to the sample data together with the integer
                    // metadata rather than run here.
                    sampleData.ApplyLazyConversion(info, convert);
                }
            }

            return sampleData;
        }

        /// <summary>
        /// Keeps the amplitude parameters for the inactive mode overridden with their current
        /// values as strings, and removes the overrides from those that belong to the active mode.
        /// </summary>
        private void AmplitudeControlChanged(object sender, DeviceDataChangedEventArgs e)
        {
            var amplitudeType = this.amplitudeControlParam.Data;

            if (amplitudeType.EqualsIgnoreCase("dB"))
            {
                // In dB mode, attenuation and unsigned data become active, and the volt amplitude
                // is pinned to its present value.
                this.RemoveParameterOverrides(new List<string> { this.dBAttenuationParam.Name, this.unsignedDataParam.Name });
                var overrides = new StringKeyDictionary<string>();
                overrides.Add(this.voltPeakToPeakAmplitudeParam.Name, this.voltPeakToPeakAmplitudeParam.Data.ToString());
                this.ApplyParameterOverrides(overrides);
            }
            else
            {
                // In V mode, the volt amplitude becomes active. Attenuation is pinned to its
                // present value, and unsigned data is pinned to "False".
                this.RemoveParameterOverrides(new List<string> { this.voltPeakToPeakAmplitudeParam.Name });
                var overrides = new StringKeyDictionary<string>();
                overrides.Add(this.dBAttenuationParam.Name, this.dBAttenuationParam.Data.ToString());
                overrides.Add(this.unsignedDataParam.Name, false.ToString());
                this.ApplyParameterOverrides(overrides);
            }
        }
    }
}

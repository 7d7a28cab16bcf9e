/*
 * Builds a chirp (swept-frequency) sample vector from thirteen parameters that the constructor
 * registers. DoBuildVector reads the parameters and works out an amplitude and offset in one of
 * two ways: from a dB attenuation of the resolution's full scale, or from a direct peak-to-peak
 * voltage. It passes these, with a ChirpWave, to a reused SignalBuilder and wraps the samples as
 * real or complex sample data with zoom hints. When quantization is on, a lazy conversion rounds
 * every sample and relabels the format as unsigned or two's complement. AmplitudeControlChanged
 * changes which amplitude parameters are overridden whenever the amplitude mode changes.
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
using DortaTor.Csa.VectorGenerator;
using DortaTor.VectorGeneration;
using DortaTor.VectorGeneration.Generators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vector.Common
{
    public class ChirpVector : VectorBuilderBase<ISampleData>
    {
        /// <summary>
        /// The same builder is reused for every build, so DoBuildVector clears its signal
        /// generators before it adds the new chirp.
        /// </summary>
        private readonly SignalBuilder generator;
        private VectorParameter<double> dataRateParam = 
            new VectorParameter<double>("Data Rate", 100000000.0, Widgets.NumericUpDown);
        private VectorParameter<double> startFrequencyParam = 
            new VectorParameter<double>("Start Frequency", 5000000.0, Widgets.NumericUpDown);
        private VectorParameter<double> stopFrequencyParam =
            new VectorParameter<double>("Stop Frequency", 10000000.0, Widgets.NumericUpDown);
        /// <summary>
        /// Resolution is limited to 1 to 64 bits. It sets both the dB-mode full-scale code range
        /// and the display scale.
        /// </summary>
        private VectorParameter<int> resolutionParam =
            new VectorParameter<int>("Resolution", 16, new VirtualRangeValidator<int>(1, 64, 1, Prefixes.None, Units.Bits), Widgets.NumericUpDown);
        private VectorParameter<bool> quantizeDataParam =
            new VectorParameter<bool>("Quantize Data", true, Widgets.CheckBox);
        /// <summary>
        /// The validator keeps the record length between 0 and int.MaxValue, so the later cast to
        /// uint never sees a negative value.
        /// </summary>
        private VectorParameter<int> recordLengthParam =
            new VectorParameter<int>("Record Length", 0x4000, new VirtualRangeValidator<int>(0, 0x7fffffff, 0x100), Widgets.NumericUpDown);
        private VectorParameter<double> offsetParam =
            new VectorParameter<double>("Offset", 0.0, new VirtualRangeValidator<double>(-1.7976931348623157E+308, 1.7976931348623157E+308, 1.0), Widgets.NumericUpDown);
        private VectorParameter<string> amplitudeControlParam =
            new VectorParameter<string>("Amplitude Control", "dB", new VirtualEnumerationValidator<string>(new List<string> { "dB", "V" }), Widgets.DropDownListBox);
        private VectorParameter<double> dBAttenuationParam =
            new VectorParameter<double>("Attenuation", 0.0, new VirtualRangeValidator<double>(0.0, 1.7976931348623157E+308, 1.0, Prefixes.None, Units.dB), Widgets.NumericUpDown);
        /// <summary>
        /// The peak-to-peak parameter starts out overridden because the default mode is "dB". The
        /// change handler only runs on later changes, so it cannot set this initial state.
        /// </summary>
        private VectorParameter<double> voltPeakToPeakAmplitudeParam =
            new VectorParameter<double>("Peak To Peak Amplitude", 12.0, new VirtualRangeValidator<double>(-1.7976931348623157E+308, 1.7976931348623157E+308, 1.0, Prefixes.None, Units.Volts), Widgets.NumericUpDown) { IsOverriden = true };
        private VectorParameter<int> relativePhaseParam =
            new VectorParameter<int>("Relative Phase", 0, new VirtualRangeValidator<int>(-180, 180, 1, Prefixes.None, Units.Degrees), Widgets.NumericUpDown);
        private VectorParameter<bool> unsignedDataParam =
            new VectorParameter<bool>("Unsigned Data", false, Widgets.CheckBox);
        private VectorParameter<bool> generateComplexDataParam =
            new VectorParameter<bool>("Generate Complex Data", false, Widgets.CheckBox);

        public ChirpVector()
        {
            generator = new SignalBuilder();
            InternalParameters.Add(dataRateParam);
            InternalParameters.Add(startFrequencyParam);
            InternalParameters.Add(stopFrequencyParam);
            InternalParameters.Add(resolutionParam);
            InternalParameters.Add(quantizeDataParam);
            InternalParameters.Add(recordLengthParam);
            InternalParameters.Add(amplitudeControlParam);
            InternalParameters.Add(dBAttenuationParam);
            InternalParameters.Add(voltPeakToPeakAmplitudeParam);
            InternalParameters.Add(offsetParam);
            InternalParameters.Add(relativePhaseParam);
            InternalParameters.Add(unsignedDataParam);
            InternalParameters.Add(generateComplexDataParam);

            // Overrides are recalculated only when the amplitude mode changes, not when other
            // parameters change.
            amplitudeControlParam.DataChanged += AmplitudeControlChanged;
            this.IsExportable = true;
        }

        protected override ISampleData DoBuildVector()
        {
            double fs = this.dataRateParam.Data;
            double fstart = this.startFrequencyParam.Data;
            double fend = this.stopFrequencyParam.Data;
            int resolution = this.resolutionParam.Data;
            bool quantize = this.quantizeDataParam.Data;
            int numberOfSamples = this.recordLengthParam.Data;
            double offset = this.offsetParam.Data;
            string amplitudeControl = amplitudeControlParam.Data;
            double dbAttenuation = dBAttenuationParam.Data;
            double vppAmplitude = voltPeakToPeakAmplitudeParam.Data;
            int relativePhase = relativePhaseParam.Data;
            bool unsignedData = unsignedDataParam.Data;
            bool generateComplex = generateComplexDataParam.Data;

            double fullScale, calculatedOffset;
            // In dB mode with 16 bits, (65535)/2 = 32767.5 floors to 32767. An attenuation of 6 dB
            // multiplies this by 10^(-0.3) ≈ 0.501, giving a full scale of about 16422. With
            // unsigned data, 32767.5 is added to the offset so the wave is centred in the 0 to
            // 65535 range.
            if (amplitudeControl.EqualsIgnoreCase("dB"))
            {
                fullScale = (Math.Floor((Math.Pow(2, resolution) - 1) / 2)) * Math.Pow(10, -dbAttenuation / 20);
                calculatedOffset = offset + (unsignedData ? (Math.Pow(2, resolution) - 1) / 2 : 0);
            }
            else
            {
                // In volt mode the amplitude is half the peak-to-peak value, so the default 12 V
                // gives 6. The unsigned flag does not shift the offset in this mode.
                fullScale = vppAmplitude / 2;
                calculatedOffset = offset;
            }

            // The samples are described as 4-byte floating point. A display scale of
            // 1/2^(resolution-1) maps code values to roughly ±1; for 16 bits that is 1/32768.
            var dataInfo = new DataMetaInformation()
            {
                IsComplex = generateComplex,
                Resolution = resolution,
                Format = BinaryNumberFormat.FloatingPoint,
                BytesPerSample = 4,
                SourceId = 0,
                SourcePathType = SourcePathType.Context,
                SourcePath = this.GetPath(),
                SampleCount = numberOfSamples,
                DisplayScale = 1.0 / Math.Pow(2, resolution - 1),
                DisplayOffset = 0
            };
            dataInfo["DefaultXZoomStart"] = 0.0;
            // The x zoom ends at 1000 divided by the start frequency. The default 5 MHz gives
            // 0.0002, and a start frequency of 0 gives positive infinity.
            dataInfo["DefaultXZoomEnd"] = (1000 / fstart);
            // The y window is 20% wider than the peak amplitude so the peaks stay inside it. The
            // window is centred on the applied offset.
            dataInfo["DefaultYZoomStart"] = calculatedOffset - fullScale * 1.2;
            dataInfo["DefaultYZoomEnd"] = calculatedOffset + fullScale * 1.2;
            ISampleData vec;

            generator.ClearSignalGenerators();

            ChirpWave chirp = new ChirpWave
            {
                AmplitudeScalar = fullScale,
                StartFrequencyHz = fstart,
                EndFrequencyHz = fend,
                PhaseOffsetDegrees = relativePhase
            };
            // The chain sets the rate, the complex mode and the offset, adds the chirp, and builds
            // the requested number of samples. The offset is therefore applied by the builder, not
            // by the chirp's amplitude.
            double[] data = generator
                .SetSampleRateHz(fs)
                .SetIsComplex(generateComplex)
                .SetOffset(calculatedOffset)
                .AddSignalGenerator(chirp)
                .BuildAnalogSignal((uint)numberOfSamples)
                .Samples;

            if (generateComplex)
            {
                // The sample rate is converted to decimal for both the complex and the real
                // sample-data types.
                vec = new ComplexSampleData(dataInfo, data, (decimal)fs);
            }
            else
            {
                vec = new SampleData(dataInfo, data, (decimal)fs);
            }

            if (quantize)
            {
                // Each value is rounded with Math.Round's default midpoint-to-even rule, so 2.5
                // becomes 2 and 3.5 becomes 4. The metadata arguments are not used.
                SampleConverter sampleConverter = (convertFrom, convertFromInfo, convertToInfo) =>
                 {
                     return convertFrom.Select(realValue =>
                         Math.Round(realValue)
                         );
                 };
                // The integer format is set on a new metadata object that is built from the float
                // one; the conversion below receives this object.
                dataInfo = new DataMetaInformation(dataInfo);
                dataInfo.Format = unsignedData ? BinaryNumberFormat.Unsigned : BinaryNumberFormat.TwosComplement;
                // Complex data has to go through the IComplexSampleData conversion path, so the
                // vector is cast to that interface here.
                if (generateComplex)
                {
                    (vec as IComplexSampleData).ApplyLazyComplexConversion(dataInfo, sampleConverter);
                }
                else
                {
                    vec.ApplyLazyConversion(dataInfo, sampleConverter);
                }
            }

            return vec;
        }

        /// <summary>
        /// In dB mode this frees the attenuation and unsigned parameters and pins the peak-to-peak
        /// value at its current value. In volt mode it frees the peak-to-peak value, pins the
        /// attenuation at its current value, and forces unsigned to false. Override values are
        /// passed as strings produced by ToString.
        /// </summary>
        private void AmplitudeControlChanged(object sender, DeviceDataChangedEventArgs e)
        {
            string amplitudeControl = amplitudeControlParam.Data;
            if (amplitudeControl.EqualsIgnoreCase("dB"))
            {
                this.RemoveParameterOverrides(new[] { dBAttenuationParam.Name, unsignedDataParam.Name });
                var overrideDictionary = new StringKeyDictionary<string>();
                overrideDictionary.Add(voltPeakToPeakAmplitudeParam.Name, voltPeakToPeakAmplitudeParam.Data.ToString());
                this.ApplyParameterOverrides(overrideDictionary);
            }
            else
            {
                this.RemoveParameterOverrides(new[] { voltPeakToPeakAmplitudeParam.Name });
                var overrideDictionary = new StringKeyDictionary<string>();
                overrideDictionary.Add(dBAttenuationParam.Name, dBAttenuationParam.Data.ToString());
                overrideDictionary.Add(unsignedDataParam.Name, false.ToString());
                this.ApplyParameterOverrides(overrideDictionary);
            }
        }
    }
}

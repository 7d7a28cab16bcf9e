/*
 * Sets up the chip's capture parameters when the base class calls InitializeCaptureParameters. It
 * forwards JESD204B link values into chip register parameters, ties the standard capture and FFT
 * analysis settings to chip parameters, builds four JESD204B channel data sources, and lets the
 * sample count choose streaming and update mode. Each channel runs ConvertSamples, which passes
 * samples through unchanged but writes DDC-related parameter values into the metadata. Bind and
 * BindAnalysisSettings reach the private generic BindParameters through reflection, so each pair
 * of parameters is bound with its own runtime data type.
 */
using ADC.Helpers;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using Chip.GenericFpga.HadFpgaSupport;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Collections.Generic;
using System.Collections;
using Chip.AD9695;

namespace Chip.AD9695
{
    /// <summary>Class AD9695CaptureChip.</summary>
    public sealed class AD9695CaptureChip : AdcChipBase, IBindableChip
    {
        #region Constructors and Destructors

        /// <summary>Initializes a new instance of the <see cref="AD9695CaptureChip"/>
        /// class.
        /// </summary>
        /// <param name="factory">The factory to request analyzers from.</param>
        public AD9695CaptureChip(IAnalyzerFactory factory) : base(factory)
        {
        }
        #endregion



        #region Other methods

        /// <summary>Refreshes the bindings.</summary>
        public void RefreshBindings()
        {
            InternalParameterBindings.RefreshBindings();
        }

        /// <summary>Binds to another chip.</summary>
        /// <param name="other">The other chip.</param>
        public void Bind(DortaTor.Csa.Evaluation.Chips.ChipBase other)
        {
            // Bindings on the other chip are switched off while the pairs are wired, and the
            // finally block switches them back on even if a lookup or a BindParameters call
            // throws.
            try
            {
                other.DisableBindings();
                // Each global capture setting and JESD204B setting is looked up in the other chip
                // by its UniqueId, and any the other chip lacks is skipped.
                foreach (var myParameter in GlobalCaptureSettings.Concat(Jesd204BInterface.JESD204BSettings)
                .Select(p => new { Parameter = p, ParameterId = p.UniqueId }))
                {
                    IDeviceParameter otherParameter;
                    if (other.Parameters.TryGetParameter(myParameter.ParameterId, out otherParameter))
                    {
                        // BindParameters is generic and private, so it is found with the NonPublic
                        // flag and closed over the parameter's DataType at runtime. An exception
                        // thrown inside it arrives wrapped in a TargetInvocationException.
                        this.GetType().GetMethod("BindParameters", BindingFlags.Instance | BindingFlags.NonPublic)
                            .MakeGenericMethod(myParameter.Parameter.DataType)
                            .Invoke(this, new object[] { myParameter.Parameter, otherParameter, other });
                    }
                }
            }
            finally
            {
                other.EnableBindings();
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Initializes the capture parameters.
        /// </summary>
        protected override void InitializeCaptureParameters()
        {
            // Base setup runs before any of the bindings below are made.
            base.InitializeCaptureParameters();

            ///*** Setup the JESD Bindings ***/
            BindJesd204BParameters();

            ///*** Setup the Standard Capture Parameter Bindings ***/
            BindStandardCaptureParameters();

            BindAnalysisSettings();

            // DDCAvailable is true only when the chip's Name is exactly "AD9695".
            CreateVirtualParameter("DDC Available", "DDCAvailable", Name == "AD9695");

            // The channels are created and initialized before the sample count list, its bindings
            // and the capture controller.
            var captureSettings = CreateCaptureChannels();
            InitializeChannels(captureSettings);
            var captureSampleCountList = new List<EnumerationElement<BigInteger>>();
            // The upper bound 2^33 = 8589934592 is past the int range, hence long. Doubling from 2
            // gives 2, 4, 8 … 8589934592, which is 33 entries.
            long max = (long)Math.Pow(2, 33);
            for (long val = 2; val <= max; val *= 2)
            {
                captureSampleCountList.Add(new EnumerationElement<BigInteger>(val.ToString(), val));
            }

            // The dropdown starts at ChipProperties.Cap_SampleCount.
            var validatedSampleCount = this.CreateVirtualParameterEnum(
                "Sample Count",
                $@"validatedSampleCount",
                (BigInteger)ChipProperties.Cap_SampleCount,
                captureSampleCountList,
                Widgets.DropDown);

            // The global samplecount setting is bound to the validated dropdown.
            this.CreateBinding<BigInteger>(GlobalCaptureSettings["samplecount"], validatedSampleCount);

            var useStreaming = ChannelConfiguration["UseStreaming"];

            var updateMode = GlobalCaptureSettings["updatemode"];

            // Sample count is the source and drives the other two values. The reverse converter is
            // empty, so a change to UseStreaming or updatemode never rewrites the sample count.
            InternalParameterBindings.CreateBinding(
                new[] { updateMode, useStreaming },
                GlobalCaptureSettings["samplecount"],
                new ActionConverter(
                (s, t) =>
                {
                    // The test is strictly greater than, so a count equal to UseStreamingThreshold
                    // takes the non-streaming branch, with update mode 0.
                    if (s.GetFirst<BigInteger>() > ChipProperties.UseStreamingThreshold)
                    {
                        t.SetData(useStreaming.UniqueId, true);
                        t.SetData(updateMode.UniqueId, 3);
                    }
                    else
                    {
                        t.SetData(useStreaming.UniqueId, false);
                        t.SetData(updateMode.UniqueId, 0);
                    }
                },
                (t, s) =>
                {
                    //Don't use sample count to update streaming.
                }));

            // The demuxer and capture controller are created last, once the channels are in place.
            var demuxer = new StandardMultiChannelDemuxer(this);
            var controller = new HadDataCaptureController(this, demuxer);
            this.InitializeCaptureController(controller);   
        }

        /// <summary>
        /// Builds sources Channel A to D with source ids 0 to 3. All four share one
        /// DataMetaInformation instance and the JESD204B settings. Each gets the ConvertSamples
        /// step and is bound to every global capture setting except those whose id contains
        /// "iscomplex" or "isenabled". The virtual-parameter prefix is stripped from the id before
        /// BindToGlobal.
        /// </summary>
        private Jesd204BDeviceDataSource[] CreateCaptureChannels()
        {
            DataMetaInformation captureInformation = new DataMetaInformation();
            Jesd204BDeviceDataSource[] captureSettings = new Jesd204BDeviceDataSource[]
            {
                new Jesd204BDeviceDataSource(this, captureInformation, 0, Jesd204BInterface.JESD204BSettings, "Channel A"),
                new Jesd204BDeviceDataSource(this, captureInformation, 1, Jesd204BInterface.JESD204BSettings, "Channel B"),
                new Jesd204BDeviceDataSource(this, captureInformation, 2, Jesd204BInterface.JESD204BSettings, "Channel C"),
                new Jesd204BDeviceDataSource(this, captureInformation, 3, Jesd204BInterface.JESD204BSettings, "Channel D")
            };
            // One converter delegate is shared by all four sources.
            var converter = new SampleConverter(ConvertSamples);
            // Create Binding
            foreach (var item in captureSettings)
            {
                item.AddConversionStep(converter, "Adds parameters needed for DDC analysis to meta-data information");
                foreach (var param in GlobalCaptureSettings.Where(p => !p.UniqueId.Contains("iscomplex")
                && !p.UniqueId.Contains("isenabled")))
                {
                    item.CaptureSettings.BindToGlobal(this, InternalParameterBindings, param.UniqueId.Replace(StandardCaptureChipEx.VirtualParameterPrefix, string.Empty));
                }
            }

            return captureSettings;
        }

        /// <summary>Binds the standard capture parameters.</summary>
        private void BindStandardCaptureParameters()
        {
            // Each binding below is made only if the global setting exists, so a missing setting
            // is skipped silently.
            IDeviceParameter sampleFrequency;
            if (GlobalCaptureSettings.TryGetParameter("samplefreq", out sampleFrequency))
            {
                // Sample frequency is bound to the prefixed virtual Fout parameter.
                InternalParameterBindings.CreateBinding(sampleFrequency, Parameters[$@"{StandardCaptureChipEx.VirtualParameterPrefix}Fout"], new DecimalToDecimalConverter());
            }

            IDeviceParameter isComplex;
            if (GlobalCaptureSettings.TryGetParameter("iscomplex", out isComplex))
            {
                // The provider's int value is tested. The consumer gets true only when chipAppMode
                // is not Real_Mode and that value equals the pass-through application mode. No
                // reverse converter is given, so the binding runs one way.
                InternalParameterBindings.CreateBinding(isComplex, Parameters["chip_i_only"], new ActionConverter(
                    (provider, consumer) =>
                    {
                        var app = provider.GetFirst<int>();
                        var value = (chipAppMode.Data != ChipAppMode.Real_Mode) && (app == (int)ChipApplicationMode.Chip_Application_MODE_Pass_Through);
                        consumer.SetFirst(value);
                    }, null));
            }
        }

        private void BindAnalysisSettings()
        {
            // Takes the first analysis node and that node's first settings sub-device. First
            // throws if either is absent.
            var fftSettings = Children.OfType<IAnalysisNode>().First().Children.OfType<IAnalysisSettingsSubDevice>().First();

            // Parameters are grouped by Name. Within a group, the one whose id contains
            // "-Averaging FFT-" is paired with the one containing "-FFT-".
            var allParameters = fftSettings.Parameters.GroupBy(p => p.Name);

            foreach (var group in allParameters)
            {
                if (!group.Key.Contains("IsEnabled"))
                {
                    var analysisSettings = group.FirstOrDefault(p => p.UniqueId.Contains("-Averaging FFT-"));
                    var fftConfiguration = group.FirstOrDefault(p => p.UniqueId.Contains("-FFT-"));
                    // A name that lacks either version is left unbound, and names containing
                    // IsEnabled are skipped above.
                    if (analysisSettings != null && fftConfiguration != null)
                    {
                        // Binds the averaging parameter to the FFT parameter in both directions,
                        // with the settings sub-device passed as the other device. T is closed
                        // over the FFT parameter's DataType.
                        GetType().GetMethod("BindParameters", BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(fftConfiguration.DataType).Invoke(this, new object[] { analysisSettings, fftConfiguration, fftSettings });
                    }
                }
            }
        }

        /// <summary>Binds the jesd204 b parameters.</summary>
        private void BindJesd204BParameters()
        {
            // Create Binding for STANDARD and JEDEC Standard Labels to get correct JESD Values
            StandardJesd204BParameters captureParams = Jesd204BInterface.Parameters as StandardJesd204BParameters;

            // Create Binding
            this.CreateForwardBinding<byte, int>(captureParams["m"], Parameters[$@"jtx_m_cfg"], (val) => (byte)val);
            // Like the M binding before it, the link values L, F, NP, SCR, K, S and N are each
            // forwarded one way into their jtx_*_cfg parameter. The int-valued ones are narrowed
            // with a byte cast.
            this.CreateForwardBinding<byte, int>(captureParams["l"], Parameters[$@"jtx_l_cfg"], (val) => (byte)val);
            this.CreateForwardBinding<byte, int>(captureParams["f"], Parameters[$@"jtx_f_cfg"], (val) => (byte)val);
            this.CreateForwardBinding<byte, int>(captureParams["np"], Parameters[$@"jtx_np_cfg"], (val) => (byte)val);
            // The scrambling flag becomes true only for the value 1; 0, 2 or any other value gives
            // false.
            this.CreateForwardBinding<bool, int>(captureParams["scr"], Parameters[$@"jtx_scr_cfg"], (val) => (val == 1) ? Convert.ToBoolean(1) : Convert.ToBoolean(0));
            this.CreateForwardBinding<byte, byte>(captureParams["k"], Parameters[$@"jtx_k_cfg"], (val) => val);
            // The lane line rate goes unchanged as a decimal into the prefixed virtual
            // LaneLineRate parameter.
            this.CreateForwardBinding<decimal>(captureParams["lanelinerate"], Parameters[$@"{StandardCaptureChipEx.VirtualParameterPrefix}LaneLineRate"]);
            this.CreateForwardBinding<byte, byte>(captureParams["s"], Parameters[$@"jtx_s_cfg"], (val) => val);
            this.CreateForwardBinding<byte, int>(captureParams["n"], Parameters[$@"jtx_n_cfg"], (val) => (byte)val);
        }

        /// <summary>Binds the parameters.</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parameterThis">The parameter this.</param>
        /// <param name="parameterOther">The parameter other.</param>
        /// <param name="other">The other.</param>
        /// <exception cref="InvalidOperationException">Parameter id={0} is not supported use BindParameters.FormatCurrent(parameterThis.UniqueId)</exception>
        private void BindParameters<T>(IDeviceParameter parameterThis, IDeviceParameter parameterOther, IDevice other) where T : IEquatable<T>
        {
            // T must equal parameterThis's runtime DataType, otherwise an
            // InvalidOperationException is thrown. The type of parameterOther is not checked.
            if (parameterThis.DataType == typeof(T))
            {
                // The first converter copies this parameter's value into the other, and the second
                // copies it back, so an edit on either side reaches the other. Both devices are
                // passed along with the pair.
                InternalParameterBindings.CreateBinding(
                parameterOther,
                parameterThis,
                new ActionConverter(
                (s, t) =>
                {
                    t.SetFirst(s.GetFirst<T>());
                },
                (t, s) =>
                {
                    s.SetFirst(t.GetFirst<T>());
                }),
                other,
                this);
            }
            else
            {
                throw new InvalidOperationException("Parameter id={0} is not supported use BindParameters".FormatCurrent(parameterThis.UniqueId));
            }
        }

        /// <summary>
        /// Samples are returned unchanged; only the target metadata is filled. Its SourceId selects
        /// the DDC parameters, so for source 2 it reads ddc_2_c2r_en and the prefixed
        /// ddc_2_nco_freq.
        /// </summary>
        private IEnumerable<double> ConvertSamples(IEnumerable<double> convertFrom, IDataMetaInformation convertFromInfo, IDataMetaInformation convertToInfo)
        {

            DataMetaInformation metaData = convertToInfo as DataMetaInformation;
            IDeviceParameter ncoFrequency = Parameters.FirstOrDefault(p => p.UniqueId == $"{StandardCaptureChipEx.VirtualParameterPrefix}ddc_{metaData.SourceId}_nco_freq");
            IDeviceParameter<int> bypassC2R = Parameters.FirstOrDefault(p => p.UniqueId == $"ddc_{metaData.SourceId}_c2r_en") as IDeviceParameter<int>;
            metaData["NcoFrequency"] = ncoFrequency.Data;
            metaData["AdcSampleFrequency"] = Parameters[$@"{StandardCaptureChipEx.VirtualParameterPrefix}Fs"].Data;
            // The raw chip_dec_ratio value is turned into a decimation ratio by
            // ParameterCalculations.
            metaData["ChipDecimationRatio"] = ParameterCalculations.ConvertParameterToChipDecRatio((int)Parameters["chip_dec_ratio"].Data);
            // Any nonzero c2r_en value marks complex-to-real conversion as enabled.
            metaData["IsComplexToRealConversionEnabled"] = bypassC2R.Data != 0 ? true : false;
            // DDC counts as on whenever chipAppMode is anything other than Real_Mode.
            metaData["IsDDCOn"] = (chipAppMode.Data != ChipAppMode.Real_Mode);
            return convertFrom;
        }

        /// <summary>
        /// Applies the same test as the iscomplex converter: true only when not in Real_Mode and
        /// the provider's int equals the pass-through application mode.
        /// </summary>
        private void bindAppModeAndAppFilter(IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer)
        {
            var app = provider.GetFirst<int>();
            var value = (chipAppMode.Data != ChipAppMode.Real_Mode) && (app == (int)ChipApplicationMode.Chip_Application_MODE_Pass_Through);
            consumer.SetFirst(value);
        }

        #endregion
    }
}

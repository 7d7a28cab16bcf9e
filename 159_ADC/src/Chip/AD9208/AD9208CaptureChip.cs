/*
 * Configures a four-channel ADC capture chip by wiring its parameters to the JESD204B link
 * settings, the global capture settings, the analysis settings and, optionally, another chip.
 * InitializeCaptureParameters is the entry point: it runs the base set-up, then the binding
 * helpers, builds the channels and installs a capture controller over a multi-channel demuxer.
 * Bindings run through InternalParameterBindings, and same-named parameters of differing value
 * types are bound by calling the generic BindParameters through reflection. Each channel carries a
 * conversion step that leaves samples unchanged but stamps DDC-related values into the shared
 * meta-data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using ADC.Helpers;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.UI;

using Chip.GenericFpga.HadFpgaSupport;

namespace Chip.AD9208
{
    /// <summary>
    /// Capture-side chip that can be bound to another chip, which Bind records in FpgaChip.
    /// </summary>
    public sealed class AD9208CaptureChip : AdcChipBase, IBindableChip
    {
        // The ids of the chip parameters that the set-up wizard finds among its own.
        public const string Parameter_ClkDiv = "clkdiv_ratio";
        public const string Parameter_Fs = "Fs";
        public const string Parameter_ChipDecRatio = "chip_dec_ratio";
        public const string Parameter_ChipAppMode = "chip_app_mode";
        public const string Parameter_FSx4 = "fsx4mode";
        public const string Parameter_Fout = "Fout";
        public const string Parameter_JtxL = "jtx_l_adc";
        public const string Parameter_JtxF = "jtx_f_cfg";
        public const string Parameter_JtxS = "jtx_s_adc";
        public const string Parameter_JtxHD = "jtx_hd_adc";
        public const string Parameter_JtxNp = "jtx_np_cfg";
        public const string Parameter_ChipIonly = "chip_i_only";

        #region Construction and Destruction
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="factory">The factory.</param>
        public AD9208CaptureChip(IAnalyzerFactory factory) : base(factory)
        {
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Refreshes the bindings.
        /// </summary>
        public void RefreshBindings()
        {
            // Re-evaluates every binding held by InternalParameterBindings.
            InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// Binds the specified other.
        /// Copies all parameters from the other chip
        /// </summary>
        /// <param name="other">The other.</param>
        public void Bind(ChipBase other)
        {
            // Stored before any binding is made, so FpgaChip is set even if a later binding step
            // throws.
            this.FpgaChip = other;
            try
            {
                // Bindings on the other chip are switched off while links are added, and the
                // finally block switches them back on even if a binding throws.
                other.DisableBindings();
                // Copy Similar Parameters
                foreach (var thisP in GlobalCaptureSettings.Concat(Jesd204BInterface.JESD204BSettings)
                                                           .Select(p => new { Parameter = p, p.UniqueId}))
                {
                    // Only parameters with the same UniqueId on both chips are linked; the rest
                    // are skipped.
                    if (other.Parameters.TryGetParameter(thisP.UniqueId, out var thatP))
                    {
                        // BindParameters is generic, so it is closed over each parameter's runtime
                        // DataType; a type that breaks its IEquatable constraint makes
                        // MakeGenericMethod throw.
                        this.GetType().GetMethod("BindParameters", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .MakeGenericMethod(thisP.Parameter.DataType)
                            .Invoke(this, new object[] { thisP.Parameter, thatP, other });
                    }
                }
            }
            finally
            {
                other.EnableBindings();
            }
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// Initializes the capture parameters.
        /// </summary>
        protected override void InitializeCaptureParameters()
        {
            // The base set-up must run first because the steps below index GlobalCaptureSettings,
            // ChannelConfiguration and Parameters by id.
            base.InitializeCaptureParameters();
            // Bind parameters from member to chip
            BindJesd204BParameters();

            // Bind capture parameters
            BindStandardCaptureParameters();

            // Requires an analysis node child with a settings sub-device; First throws otherwise.
            BindAnalysisSettings();

            // Add capture channels
            var channels = CreateCaptureChannels();
            // The channels are created only after the JESD204B and standard capture bindings,
            // since each channel binds to the global capture settings.
            InitializeChannels(channels);

            // Capture Settings
            List<EnumerationElement<BigInteger>> values = new List<EnumerationElement<BigInteger>>();
            // Allowed sample counts are powers of two from 2^1 to 2^33 (2, 4, … 8589934592),
            // giving 33 entries.
            long maxSamples = (long)Math.Pow(2, 33);
            for (long i = 2; i <= maxSamples; i *= 2)
            {
                values.Add(new EnumerationElement<BigInteger>(i.ToString(), i));
            }
            // The virtual "Sample Count" parameter offers that list in a textbox and is linked to
            // the global samplecount below.
            var sampleCount = CreateVirtualParameterEnum<BigInteger>("Sample Count", "validatedSampleCount", ChipProperties.Cap_SampleCount, values, Widgets.Textbox);
            CreateBinding<BigInteger>(GlobalCaptureSettings["samplecount"], sampleCount);
            var useStreaming = ChannelConfiguration["UseStreaming"];
            var updateMode = GlobalCaptureSettings["updatemode"];
            // Adjust update mode and streaming if sample count changes
            InternalParameterBindings.CreateBinding(new[] { updateMode, useStreaming },
                                   GlobalCaptureSettings["samplecount"],
                                   new ActionConverter((s, t) =>
                                     {
                                         // When the count exceeds the streaming threshold,
                                         // streaming is turned on with update mode 3; otherwise it
                                         // is turned off with mode 0. The reverse converter does
                                         // nothing, so changing those two never alters the sample
                                         // count.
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
                                    (t, s) => { }));
            
            
            // The demuxer and controller take this chip, so they are built after the channels and
            // bindings are in place.
            var dataChain = new StandardMultiChannelDemuxer(this);
            var controller = new HadDataCaptureController(this, dataChain);

            InitializeCaptureController(controller);

        }

        
        
        #endregion
        #region Private Methods

        /// <summary>
        /// Chip given to Bind; stays null until Bind runs.
        /// </summary>
        public ChipBase FpgaChip;

        /// <summary>
        /// Creates the capture channels.
        /// </summary>
        /// <returns>Jesd204BDeviceDataSource[].</returns>
        private Jesd204BDeviceDataSource[] CreateCaptureChannels()
        {
            // All four channels share this one meta-data object.
            var globalMetaData = new DataMetaInformation();
            
            // Indices 0–3 map to channels A–D, and every channel uses the same JESD204B settings.
            var channels = new Jesd204BDeviceDataSource[] {
                                        new Jesd204BDeviceDataSource(this, globalMetaData,0,
                                                        this.Jesd204BInterface.JESD204BSettings, "Channel A"),
                                        new Jesd204BDeviceDataSource(this, globalMetaData,1,
                                                        this.Jesd204BInterface.JESD204BSettings, "Channel B"),
                                        new Jesd204BDeviceDataSource(this, globalMetaData,2,
                                                        this.Jesd204BInterface.JESD204BSettings, "Channel C"),
                                        new Jesd204BDeviceDataSource(this, globalMetaData,3,
                                                        this.Jesd204BInterface.JESD204BSettings, "Channel D"),
                                   };

            // One converter instance is shared by all channels; AddMetaParameters runs for each
            // conversion.
            SampleConverter converter = new SampleConverter(AddMetaParameters);
            foreach (var chann in channels)
            {
                // Add DDC meta computation - indicates sample frequency        
                chann.AddConversionStep(converter, "Adds parameters needed for DDC analysis to meta-data information");
                // Get settings needed per channel
                foreach (var p in this.GlobalCaptureSettings
                                        .Where(p => (!(p.UniqueId.Contains("iscomplex")) &&
                                        (!(p.UniqueId.Contains("isenabled"))))))
                {
                    // The iscomplex and isenabled settings are left per channel; every other
                    // global setting is bound with the virtual prefix removed from its id.
                    chann.CaptureSettings.BindToGlobal(this, this.InternalParameterBindings, p.UniqueId.Replace(StandardCaptureChipEx.VirtualParameterPrefix, string.Empty));
                }
            }
      
            // The channels are returned uninitialized; the caller passes them to
            // InitializeChannels.
            return channels;
        }

        /// <summary>
        /// Binds the standard capture parameters.
        /// </summary>
        private void BindStandardCaptureParameters()
        {
            // Each binding is made only if the global setting exists, so a chip without it keeps
            // the remaining behaviour.
            if (this.GlobalCaptureSettings.TryGetParameter("samplefreq", out var freqParam))
            {
                // Global sample frequency is linked to the virtual Fout parameter as a decimal.
                this.InternalParameterBindings.CreateBinding(freqParam, this.Parameters[StandardCaptureChipEx.VirtualParameterPrefix + "Fout"],
                                                             new DecimalToDecimalConverter());
            }

            if (this.GlobalCaptureSettings.TryGetParameter("iscomplex", out var isDualOutputModeParameter))
            {
                // The global iscomplex setting drives chip_i_only; the reverse converter is null.
                this.InternalParameterBindings.CreateBinding(isDualOutputModeParameter, this.Parameters["chip_i_only"],
                                                             new ActionConverter((provider, consumer) =>
                                                             {
                                                                 var appMode = provider.GetFirst<int>();

                                                                 // chip_i_only is true only when chipAppMode is
                                                                 // non-zero and the provided value is 0; e.g.
                                                                 // chipAppMode 1 with value 0 gives true, and
                                                                 // chipAppMode 0 always gives false.
                                                                 var chipIOnlyOutput = (this.chipAppMode.Data != 0) && appMode == 0;
                                                                 consumer.SetFirst(chipIOnlyOutput);
                                                             }, null));
            }
        }

        private void BindAnalysisSettings()
        {
            // Takes the first analysis node and its first settings sub-device.
            var settingsDev = this.Children.OfType<IAnalysisNode>().First().Children.OfType<IAnalysisSettingsSubDevice>().First();

            // Parameters are grouped by display name so that the FFT and averaging-FFT variants of
            // one setting fall into the same group.
            var list = settingsDev.Parameters.GroupBy(p => p.Name);
            foreach (var group in list)
            {
                // Enable flags are not linked between the two analyses.
                if (!group.Key.Contains("IsEnabled"))
                {
                    // "-AveragingFFT-" does not match the "-FFT-" test on the next line, because
                    // the letter g comes before FFT, so the two searches pick different
                    // parameters.
                    var fftParam = group.FirstOrDefault(p => p.UniqueId.Contains("-AveragingFFT-"));
                    var uniqueParam = group.FirstOrDefault(p => p.UniqueId.Contains("-FFT-"));
                    // A group is bound only if it has both variants; otherwise it is skipped.
                    if (uniqueParam != null && fftParam != null)
                    {
                        // The FFT parameter becomes the provider and the averaging-FFT parameter
                        // the consumer. BindParameters throws if the two DataTypes differ.
                        this.GetType().GetMethod("BindParameters", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .MakeGenericMethod(uniqueParam.DataType)
                            .Invoke(this, new object[] { fftParam, uniqueParam, settingsDev });
                    }
                }
            }
        }

        private void BindJesd204BParameters()
        {
            // The as-cast gives null unless the interface parameters are
            // StandardJesd204BParameters, and the indexing below then fails.
            StandardJesd204BParameters settings = this.Jesd204BInterface.Parameters as StandardJesd204BParameters;

            // One-way bindings from the JESD204B link settings to chip register parameters; int
            // register values are cast to byte.
            this.CreateForwardBinding<byte, int>(settings["m"], this.Parameters["jtx_m_cfg"], val => (byte)val);
            this.CreateForwardBinding<byte, int>(settings["l"], this.Parameters["jtx_l_cfg"], val => (byte)val);
            this.CreateForwardBinding<byte, int>(settings["f"], this.Parameters["jtx_f_cfg"], val => (byte)val);
            this.CreateForwardBinding<byte, int>(settings["np"], this.Parameters["jtx_np_cfg"], val => (byte)val);
            // Scrambling becomes true only for register value 1; any other value gives false.
            this.CreateForwardBinding<bool, int>(settings["scr"], this.Parameters["jtx_scr_cfg"], val => val == 1);
            this.CreateForwardBinding<byte, byte>(settings["k"], this.Parameters["jtx_k_cfg"], val => val);
            // Lane line rate passes through unchanged as a decimal to the virtual parameter.
            this.CreateForwardBinding<decimal>(settings["lanelinerate"], this.Parameters[StandardCaptureChipEx.VirtualParameterPrefix + "LaneLineRate"]);
            this.CreateForwardBinding<byte, byte>(settings["s"], this.Parameters["jtx_s_cfg"], val => val);
            this.CreateForwardBinding<byte, int>(settings["n"], this.Parameters["jtx_n_cfg"], val => (byte)val);

        }

        /// <summary>
        /// Binds the parameters.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parameterThis">The parameter this.</param>
        /// <param name="parameterOther">The parameter other.</param>
        /// <param name="other">The other.</param>
        /// <exception cref="System.InvalidOperationException"></exception>
        private void BindParameters<T>(IDeviceParameter parameterThis, IDeviceParameter parameterOther, IDevice other) where T : IEquatable<T>
        {
            // With Bind this always matches, because T comes from the same parameter; with
            // BindAnalysisSettings T comes from the other parameter, so mismatched types reach the
            // throw.
            if (parameterThis.DataType == typeof(T))
            {
                // Two-way binding: both directions copy the first value of type T across, with the
                // other device as provider owner and this chip as consumer owner.
                this.InternalParameterBindings.CreateBinding(parameterOther, parameterThis,
                                        new ActionConverter((provider, consumer) => { consumer.SetFirst(provider.GetFirst<T>()); },
                                                            (provider, consumer) => { consumer.SetFirst(provider.GetFirst<T>()); }),
                                        other,
                                        this);
            }
            else
            {
                throw new InvalidOperationException("Parameter id={0} is not supported use BindParameters".FormatCurrent(parameterThis.UniqueId));
            }
        }

        
        /// <summary>
        /// Conversion step that returns the samples unchanged and only fills meta-data that DDC
        /// analysis reads.
        /// </summary>
        private IEnumerable<double> AddMetaParameters(IEnumerable<double> convertFrom, IDataMetaInformation convertFromInfo, IDataMetaInformation convertToInfo)
        {
            // The NCO and complex-to-real parameters for DDCs 0–3 are looked up on every call. An
            // entry is null when no parameter of that id and type exists.
            var nco = Enumerable.Range(0, 4).Select(x => this.Parameters.OfType<IDeviceParameter<decimal>>().FirstOrDefault(p => p.UniqueId.Equals($"{StandardCaptureChipEx.VirtualParameterPrefix}ddc_{x}_nco_freq"))).ToArray();
            var c2r = Enumerable.Range(0, 4).Select(x => this.Parameters.OfType<IDeviceParameter<int>>().FirstOrDefault(p => p.UniqueId.Equals($"ddc_{x}_c2r_en"))).ToArray();

            // The target meta-data is indexed by SourceId, which must lie in 0–3 to address the
            // four-entry arrays.
            var meta = convertToInfo as DataMetaInformation;
            meta["NcoFrequency"] = nco[meta.SourceId].Data;
            meta["AdcSampleFrequency"] = this.Parameters[StandardCaptureChipEx.VirtualParameterPrefix + "Fs"].Data;
            // The stored register code is converted to the actual decimation ratio before being
            // recorded.
            meta["ChipDecimationRatio"] = ParameterCalculations.ConvertParameterToChipDecRatio((int)this.Parameters["chip_dec_ratio"].Data);
            meta["IsComplexToRealConversionEnabled"] = c2r[meta.SourceId].Data == 0 ? false : true;
            // DDC is reported on whenever chipAppMode is non-zero, matching the test used for
            // chip_i_only.
            meta["IsDDCOn"] = (this.chipAppMode.Data != 0);
            
            return convertFrom;
        }
        #endregion
    }
}

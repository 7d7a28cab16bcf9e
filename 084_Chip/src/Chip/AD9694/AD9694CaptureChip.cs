/*
 * Configures and runs an ADC capture chip with four channels (A to D) alongside a separate FPGA
 * device. InitializeCaptureParameters creates the chip's virtual parameters and three ChipControl
 * objects (AB pair, CD pair and master) plus an FpgaControl. It then builds four JESD data sources
 * whose conversion steps stamp DDC and NSR/VDR settings into sample metadata, and hands them to a
 * MultiLinkDemuxer-backed capture controller. Bind must be called with the FPGA chip before the
 * system-setup parameter changes, because that parameter's handler writes FPGA registers through
 * FpgaChip. WriteToChip, WriteAinToChip and ReadFromChip push settings to, or pull them from, the
 * controls in fixed orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.IO;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using Chip.GenericFpga.HadFpgaSupport;
using ADC.Helpers;
using Support.PluginExtensions;

namespace Chip.AD9694
{
    /// <summary>
    /// Capture chip that owns the per-pair and master controls, exposes its internal parameter
    /// collections to other devices, and links to an FPGA chip through Bind.
    /// </summary>
    public class AD9694CaptureChip : StandardCaptureChip, IBindableChip, IDeviceExChip
    {
        /// <summary>
        /// Speed grade, computed as the default sample speed divided by one million; set to 500 or
        /// 1000 when the chip id changes.
        /// </summary>
        private VirtualParameterEx<int> speedGrade;
        private VirtualParameterEx<string> fpgaName;
        private VirtualParameterEx<int> chipId;
        /// <summary>
        /// Flag set to true when the chip id becomes 6684.
        /// </summary>
        private VirtualParameterEx<bool> ad6684Controls;
        /// <summary>
        /// Selects which controls are enabled (values 0–3); its DataChanged handler also writes the
        /// FPGA register.
        /// </summary>
        private VirtualParameterEx<int> systemSetup;
        /// <summary>
        /// Stays false until StartPllStatusCheck sets it to true.
        /// </summary>
        private VirtualParameter<bool> checkStatus;
        /// <summary>
        /// Master, AB-pair and CD-pair controls; all three are created in
        /// InitializeCaptureParameters and are null before it runs.
        /// </summary>
        public ChipControl masterControl;
        public ChipControl abControl;
        public ChipControl cdControl;
        /// <summary>
        /// FPGA-side control built over the three chip controls; Bind initializes it with FpgaChip.
        /// </summary>
        public FpgaControl fpgaControl;

        /// <summary>
        /// Set by Bind; stays null if the bound chip is not an IDeviceExChip.
        /// </summary>
        public IDeviceExChip FpgaChip { get; set; }

        /// <summary>
        /// Collects the NSR/VDR bandwidth modes, tuning words, app mode and fs of both pairs, so
        /// StoreNsrVdrSettings can copy them into each capture's metadata.
        /// </summary>
        private void NsrVdrParameters()
        {
            IDeviceParameter[] parameterArray =
            {
                abControl.Nsr.BWMode_0, abControl.Nsr.BWMode_1, abControl.Nsr.tuningWord_0, abControl.Nsr.tuningWord_1,
                abControl.Vdr.BWMode, abControl.Vdr.tuningWord0, abControl.Vdr.tuningWord1,
                abControl.Parameters.chipAppMode, abControl.Parameters.fs,

                cdControl.Nsr.BWMode_0, cdControl.Nsr.BWMode_1, cdControl.Nsr.tuningWord_0, cdControl.Nsr.tuningWord_1,
                cdControl.Vdr.BWMode, cdControl.Vdr.tuningWord0, cdControl.Vdr.tuningWord1,
                cdControl.Parameters.chipAppMode, cdControl.Parameters.fs
            };
            // Replaces the set used by StoreNsrVdrSettings; until the chip id becomes 6684 this
            // field is null.
            AdditionalAnalyzerParameters = parameterArray;
        }
        /// <summary>
        /// Sample conversion step that leaves the samples unchanged and only writes every
        /// additional analyzer parameter's current value into the target metadata, keyed by its
        /// UniqueId.
        /// </summary>
        private IEnumerable<double> StoreNsrVdrSettings(IEnumerable<double> convertFrom, IDataMetaInformation convertFromInfo, IDataMetaInformation convertToInfo)
        {
            // Metadata that is not a DataMetaInformation is left untouched.
            if (convertToInfo is DataMetaInformation convertToMetaInfo)
            {
                foreach (var parameter in AdditionalAnalyzerParameters)
                {
                    convertToMetaInfo[parameter.UniqueId] = parameter.Data;
                }                
            }
            // The samples are passed through unchanged.
            return convertFrom;
        }

        public string ReleaseNotes { get; set; }
        #region Device-specific Parameters, Bindings, Initialization etc.

        public int SystemSetup { get { return this.systemSetup.Data; } }
        /// <summary>
        /// Prefix that global capture setting ids carry; stripped when binding channels to globals
        /// and used to build analysis-setting ids.
        /// </summary>
        private string VirtualParameterPrefix = "virtual-parameter-";

        /// <summary>
        /// Loads the JESD valid-settings table and the release notes from embedded resources, so
        /// both are ready before any parameter uses them.
        /// </summary>
        public AD9694CaptureChip(IAnalyzerFactory factory)
            : base(factory, new RaldarenSpiRegisterController(16, 8))
        {
            JesdValidation.LoadSettings("Chip.AD9694.Data.ValidSettings.csv");

            // ReleaseNotes must be filled here, since InitializeCaptureParameters puts its text
            // into the "change_log" parameter.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Chip.AD9694.Data.ReleaseNotes.txt"))
            using (StreamReader reader = new StreamReader(stream))
            {
                ReleaseNotes = reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Exposes the protected internal parameters and bindings to callers outside the class
        /// hierarchy.
        /// </summary>
        public DeviceParameterCollection PrivateParameters => InternalParameters;

        public DeviceParameterBindingCollection PrivateParameterBindings => InternalParameterBindings;

        public void AddChildNode(IObjectNode device)
        {
            AddChild(device);
        }

        public void RefreshBindings()
        {
            InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// Links this chip to the FPGA device: it initializes fpgaControl with the other chip,
        /// binds all control parameters, mirrors the JESD reference clock into the FPGA, binds
        /// matching global capture settings, and finally selects system setup 0.
        /// </summary>
        public void Bind(ChipBase other)
        {
            IDeviceParameter tempParam;
            this.FpgaChip = other as IDeviceExChip;
            // fpgaControl needs FpgaChip before its parameters are bound.
            this.fpgaControl.Initialize(this.FpgaChip);
            abControl.BindParameters();
            cdControl.BindParameters();
            fpgaControl.BindParameters();
            masterControl.BindParameters();

            // Every later change of the master JESD reference clock is copied into the FPGA
            // control's refClock.
            masterControl.Jesd.Parameters.RefClock.DataChanged += (obj, evt) =>
            {
                fpgaControl.Parameters.refClock.Data = masterControl.Jesd.Parameters.RefClock.Data;
            };
            try
            {
                // Bindings on the other device stay disabled while the cross-device bindings are
                // created; the finally block turns them back on even if a binding throws.
                other.DisableBindings();
                foreach (var pair in GlobalCaptureSettings.Select(p => new { Parameter = p, UniqueId = p.UniqueId }))
                {
                    if (other.Parameters.TryGetParameter(pair.UniqueId, out tempParam))
                    {
                        // BindParameters is generic, so it is invoked through reflection with each
                        // setting's runtime DataType; only settings whose UniqueId also exists on
                        // the other device get bound.
                        typeof(AD9694CaptureChip).GetMethod("BindParameters", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(pair.Parameter.DataType)
                            .Invoke(this, new object[] { pair.Parameter, tempParam, other });
                    }
                }
            }
            finally
            {
                other.EnableBindings();
            }
            // Setting 0 runs the systemSetup handler's master-only case, which enables
            // masterControl, disables both pairs and writes 0x00 to FPGA register 0x11F.
            systemSetup.Data = 0;
        }

        public VirtualParameter<T> FindParameter<T>(string uid) where T : IEquatable<T>
        {
            // Looks up a virtual parameter by unique id, passing false as the lookup's second
            // argument.
            return Parameters.FindVirtualParameter<T>(uid, false);
        }

        /// <summary>
        /// Commits master, AB and CD, then writes diagnostics; NSR/VDR writes happen only when the
        /// chip name contains "6684", and the FPGA is always committed last.
        /// </summary>
        public void WriteToChip()
        {
            masterControl.Commit();
            abControl.Commit();
            cdControl.Commit();
            abControl.WriteDiagnostics();
            cdControl.WriteDiagnostics();
            if (Name.Contains("6684"))
            {
                // Setup 3 writes only the two pairs; any other setup writes the master's NSR and
                // VDR first, then the pairs.
                if (systemSetup.Data == 3)
                {
                    abControl.WriteNSR();
                    cdControl.WriteNSR();
                    abControl.WriteVDR();
                    cdControl.WriteVDR();
                }
                else
                {
                    masterControl.WriteNSR();
                    masterControl.WriteVDR();
                    abControl.WriteNSR();
                    cdControl.WriteNSR();
                    abControl.WriteVDR();
                    cdControl.WriteVDR();
                }
                
            }
            fpgaControl.Commit();
        }

        /// <summary>
        /// Commits both pairs before writing their analog-input settings, so the Ain write follows
        /// the committed state.
        /// </summary>
        public void WriteAinToChip()
        {
            abControl.Commit();
            cdControl.Commit();
            abControl.WriteAin();
            cdControl.WriteAin();
        }

        public void StartPllStatusCheck()
        {
            checkStatus.Data = true;
        }

        /// <summary>
        /// Only the pairs and the FPGA are read back; masterControl is not read here.
        /// </summary>
        public void ReadFromChip()
        {
            abControl.Read();
            cdControl.Read();
            fpgaControl.Read();
        }
        /// <summary>
        /// Builds all virtual parameters and their change handlers, creates the controls and
        /// channels, and sets up the capture controller.
        /// </summary>
        protected override void InitializeCaptureParameters()
        {
            fpgaName = this.CreateParameter<string>("fpgaName", "fpgaName", "");
            // Example: a default sample speed of 500,000,000 gives a speed grade of 500.
            speedGrade = this.CreateParameter("speedGrade", "speedGrade", (int)(ChipProperties.DefaultSampleSpeed / 1000000));
            this.CreateParameterRange("selector", "selector", 500M, 0M, 1000M, 100M);

            chipId = this.CreateParameter("chip id", "chip-id", 9694);
            ad6684Controls = this.CreateParameter("True to enable 6684 controls", "ad6684-enable", false);

            // Default is setup 3, with both pairs enabled.
            this.systemSetup = this.CreateParameterEnum<int>("System Control", "system-setup", 3, ChipProperties.SystemSetup_enum);
            this.systemSetup.DataChanged += (obj, evt) =>
            {
                // Each case enables one combination of controls and writes the matching value to
                // FPGA register 0x11F: 0 is master only (0x00), 1 is AB only (0x02), 2 is CD only
                // (0x01) and 3 is AB and CD (0x00). Any other value changes nothing.
                switch (systemSetup.Data)
                {
                    case 0:
                        masterControl.Parameters.enabled.Data = true;
                        abControl.Parameters.enabled.Data = false;
                        cdControl.Parameters.enabled.Data = false;
                        // FpgaChip is set only by Bind, so changing systemSetup before Bind
                        // dereferences null.
                        FpgaChip.WriteRegister(0x11F, 0x00);
                        break;
                    case 1:
                        masterControl.Parameters.enabled.Data = false;
                        abControl.Parameters.enabled.Data = true;
                        cdControl.Parameters.enabled.Data = false;
                        FpgaChip.WriteRegister(0x11F, 0x02);
                        break;
                    case 2:
                        masterControl.Parameters.enabled.Data = false;
                        abControl.Parameters.enabled.Data = false;
                        cdControl.Parameters.enabled.Data = true;
                        FpgaChip.WriteRegister(0x11F, 0x01);
                        break;
                    case 3:
                        masterControl.Parameters.enabled.Data = false;
                        abControl.Parameters.enabled.Data = true;
                        cdControl.Parameters.enabled.Data = true;
                        FpgaChip.WriteRegister(0x11F, 0x00);
                        break;
                    default:
                        break;
                }
            };

            this.checkStatus = new VirtualParameter<bool>("Check JESD status", "check-status", false);
            this.InternalParameters.Add(this.checkStatus);
            this.CreateParameter("Change Log", "change_log", ReleaseNotes);
            this.CreateParameter("Show Change Log", "change_log_en", false);
            this.CreateParameter("------", "wizard_separator", "---------------------------------------");

            // The handlers below forward the boolean reset flags into these byte parameters as 1
            // or 0.
            var ddcSoftReset = this.FindParameter<byte>("ddc_soft_reset");
            var chipSoftReset = this.FindParameter<byte>("chip_soft_reset");
            this.FindParameter<byte>("jtx_link_pd");
            var ddcReset = this.CreateParameter("DDC Soft Reset", "ddc_soft_reset", false);
            var dataReset = this.CreateParameter("Data Path Reset", "chip_soft_reset", false);

            this.CreateParameter("Diagnostics", "diagnostic_options_en", false, Widgets.CheckBox);
            this.CreateParameterEnum<int>("Input Full Scale", "input_full_scale", 0, ChipProperties.InputFullScale);
            this.CreateParameterEnum<int>("Buffer Control 1", "buffer_control1", 0, ChipProperties.InputBufferControl);
            this.CreateParameterEnum<int>("Buffer Control 2", "buffer_control2", 0, ChipProperties.InputBufferControl);

            ddcReset.DataChanged += (obj, evt) => { ddcSoftReset.Data = Convert.ToByte((ddcReset.Data == true) ? 1 : 0); };
            dataReset.DataChanged += (obj, evt) => { chipSoftReset.Data = Convert.ToByte((dataReset.Data == true) ? 1 : 0); };

            // A change of clock input makes all three controls recompute their frequencies.
            var clockInput = this.CreateParameter("Clock Input", "clock-input", 500000000M);
            clockInput.DataChanged += (obj, evt) =>
            {
                masterControl.UpdateFrequencies();
                abControl.UpdateFrequencies();
                cdControl.UpdateFrequencies();
            };

            var pair = this.CreateParameterEnum<int>("ADC Pair Select", "adc-pair-select", 1, new[] { new EnumerationElement<int>("A/B", 1), new EnumerationElement<int>("C/D", 2) }
            );
            var abPair = this.CreateParameter("AB Pair Visible", "AB-pair-visible", true);
            var cdPair = this.CreateParameter("CD Pair Visible", "CD-pair-visible", false);
            // Only one pair is visible at a time: 1 shows AB and 2 shows CD.
            pair.DataChanged += (obj, etc) =>
            {
                abPair.Data = pair.Data == 1;
                cdPair.Data = pair.Data == 2;
            };

            var channelSel = this.CreateParameterEnum<int>("ADC Channel Select", "adc-channel-select", 1, new[] { new EnumerationElement<int>("A/C", 1), new EnumerationElement<int>("B/D", 2), new EnumerationElement<int>("All", 3) }
                );
            var acChannel = this.CreateParameter("A/C Channel", "ac_channel", true);
            var bdChannel = this.CreateParameter("B/D Channel", "bd_channel", true);
            // The selection is a bit mask: 1 turns on only A/C, 2 only B/D, and 3 (All) sets both
            // bits, so both channels are on.
            channelSel.DataChanged += (obj, etc) =>
            {
                acChannel.Data = (channelSel.Data & 1) == 1;
                bdChannel.Data = (channelSel.Data & 2) == 2;
            };

            this.CreateParameter("Reload from Chip", "reload_all", false);

            // Controls are built after clockInput and chipId exist, because CreateParameters
            // receives both.
            abControl = new ChipControl(this, Pairing.AB);
            cdControl = new ChipControl(this, Pairing.CD);
            masterControl = new ChipControl(this, Pairing.MA);
            fpgaControl = new FpgaControl(this, abControl, cdControl, masterControl);
            abControl.CreateParameters(clockInput, chipId);
            cdControl.CreateParameters(clockInput, chipId);
            masterControl.CreateParameters(clockInput, chipId);

            // Channels need the controls' JESD parameters, so they are created only after the
            // controls exist.
            var channels = CreateCaptureChannels();
            InitializeChannels(channels);

            #region Sample Count/ Sample Streaming Select
            // Defaults for the global capture settings come from ChipProperties; the bit offset
            // starts at 0 until the resolution binding recomputes it.
            CaptureParameterExtensions.SetDefaultValue(GlobalCaptureSettings, "samplefreq", ChipProperties.DefaultSampleSpeed);
            CaptureParameterExtensions.SetDefaultValue(GlobalCaptureSettings, "samplecount", ChipProperties.Cap_SampleCount);
            CaptureParameterExtensions.SetDefaultValue(GlobalCaptureSettings, "bytespersample", ChipProperties.Cap_BytesPerSample);
            CaptureParameterExtensions.SetDefaultValue(GlobalCaptureSettings, "resolution", ChipProperties.Cap_Resolution);
            CaptureParameterExtensions.SetDefaultValue(GlobalCaptureSettings, "updatemode", ChipProperties.Cap_UpdateMode);
            CaptureParameterExtensions.SetDefaultValue(GlobalCaptureSettings, "displayunits", ChipProperties.Cap_Units);
            CaptureParameterExtensions.SetDefaultValue(GlobalCaptureSettings, "displayscale", ChipProperties.Cap_DisplayScale);
            CaptureParameterExtensions.SetDefaultValue(GlobalCaptureSettings, "encoding", ChipProperties.Cap_Encoding);
            CaptureParameterExtensions.SetDefaultValue(GlobalCaptureSettings, "bitoffset", 0);
            ChannelConfiguration.UseGlobalCaptureParameters = ChipProperties.Cap_UseGlobalCaptureParameters;
            ChannelConfiguration.AutoSequence = ChipProperties.Cap_AutoSequence;
            ChannelConfiguration.Interleaved = ChipProperties.Cap_Interleaved;
            ChannelConfiguration.UseParallelCapture = ChipProperties.Cap_UseParallelCapture;

            var useStreaming = ((StandardParametersBase)ChannelConfiguration)["UseStreaming"] as IDeviceParameter<bool>;
            var updateMode = ((StandardParametersBase)GlobalCaptureSettings)["updatemode"] as IDeviceParameter<int>;
            var sampleCount = ((StandardParametersBase)GlobalCaptureSettings)["samplecount"] as IDeviceParameter<BigInteger>;
            // Sample counts above the streaming threshold switch to streaming with update mode 3;
            // counts at or below it turn streaming off and use update mode 0.
            sampleCount.DataChanged += (obj, evt) =>
            {
                if (sampleCount.Data > ChipProperties.UseStreamingThreshold)
                {
                    useStreaming.Data = true;
                    updateMode.Data = 3;
                }
                else
                {
                    useStreaming.Data = false;
                    updateMode.Data = 0;
                }
            };

            // Chip id 6684 sets 500 MSPS limits, a 500 MHz clock and NSR mode on all controls,
            // then registers the NSR/VDR analyzer parameters; 9094 sets 1 GSPS limits and clock.
            // Other ids change nothing.
            this.chipId.DataChanged += (obj, evt) =>
            {
                switch (this.chipId.Data)
                {
                    case 6684:
                        this.ad6684Controls.Data = true;
                        ChipProperties.DefaultSampleSpeed = 500000000;
                        ChipProperties.MaxSampleSpeed = 500000000;
                        this.speedGrade.Data = 500;
                        // Setting clockInput also runs its handler, so all controls update their
                        // frequencies.
                        clockInput.Data = 500000000;
                        masterControl.AppMode = ChipAppMode.NSR;
                        abControl.AppMode = ChipAppMode.NSR;
                        cdControl.AppMode = ChipAppMode.NSR;
                        this.NsrVdrParameters();
                        break;
                    case 9094:
                        ChipProperties.DefaultSampleSpeed = 1000000000;
                        ChipProperties.MaxSampleSpeed = 1000000000;
                        this.speedGrade.Data = 1000;
                        clockInput.Data = 1000000000;
                        break;
                    default:
                        break;
                }
            };

            #endregion

            // Raw capture bytes flow through the demuxer inside the capture controller; the
            // standard capture bindings are created after the controller is initialized.
            var processor = new MultiLinkDemuxer(this);

            var captureController = new HadDataCaptureController(this, processor);
            InitializeCaptureController(captureController);
            BindStandardCaptureParameters();
        }
        #endregion

        /// <summary>
        /// Parameters copied into metadata by StoreNsrVdrSettings; null until NsrVdrParameters
        /// runs.
        /// </summary>
        private IEnumerable<IDeviceParameter> AdditionalAnalyzerParameters;
        #region Channel creation
        private class CustomDataCaptureController : HadDataCaptureController
        {
            public CustomDataCaptureController(IDataCaptureDevice parent, IByteProcessor rawStreamProcessor)
                : base(parent, rawStreamProcessor)
            {
            }
        }

        private void InitializeTwoToneParameters()
        {
        }

        /// <summary>
        /// Creates a two-way binding that copies the first value of type T from provider to
        /// consumer in both directions; T must equal this parameter's DataType, otherwise it
        /// throws.
        /// </summary>
        private void BindParameters<T>(IDeviceParameter parameterThis, IDeviceParameter parameterOther, IDevice other) where T : IEquatable<T>
        {
            if (parameterThis.DataType == typeof(T))
            {
                this.InternalParameterBindings.CreateBinding(parameterOther, parameterThis,
                    new ActionConverter((provider, consumer) => consumer.SetFirst(provider.GetFirst<T>()),
                        (provider, consumer) => consumer.SetFirst(provider.GetFirst<T>())), other, this);
            }
            else throw new InvalidOperationException("Parameter id={0} is not supported use BindParameters".FormatCurrent(parameterThis.UniqueId));
        }

        /// <summary>
        /// Pairs the AveragingFFT and FFT analysis settings that share a name and binds each pair,
        /// after clearing both user-defined-spur strings.
        /// </summary>
        private void BindAnalysisSettings()
        {
            // First() throws if there is no analysis node or settings sub-device.
            var generic = Children.OfType<IAnalysisNode>().First().Children.OfType<IAnalysisSettingsSubDevice>().First();

            // Grouping by display name puts the FFT and AveragingFFT variants of the same setting
            // into one group.
            var parameterBinding = generic.Parameters.GroupBy(p => p.Name);

            ((VirtualParameter<string>)(generic.Parameters[$"{VirtualParameterPrefix}AveragingFFT-UseCustomBandCalculation-UserDefinedSpurs"])).Data = "";
            ((VirtualParameter<string>)(generic.Parameters[$"{VirtualParameterPrefix}FFT-UseCustomBandCalculation-UserDefinedSpurs"])).Data = "";

            foreach (var uniqueKey in parameterBinding)
            {
                // Names containing "IsEnabled" are left unbound, so each analysis keeps its own
                // on/off state.
                if (!uniqueKey.Key.Contains("IsEnabled"))
                {
                    var fftParam = uniqueKey.FirstOrDefault(p => p.UniqueId.Contains("-AveragingFFT-"));
                    var mainParam = uniqueKey.FirstOrDefault(p => p.UniqueId.Contains("-FFT-"));
                    // A group is bound only when it holds both an AveragingFFT and an FFT
                    // parameter.
                    if (mainParam != null && fftParam != null)
                        typeof(AD9694CaptureChip).GetMethod("BindParameters", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(mainParam.DataType)
                            .Invoke(this, new object[] { fftParam, mainParam, generic });
                }
            }
        }

        /// <summary>
        /// Creates the sample-count choice, resolution and encoding bindings, then four JESD data
        /// sources, A and B on the AB pair and C and D on the CD pair, each with its conversion
        /// steps and bindings to the global settings.
        /// </summary>
        private Jesd204BDeviceDataSource[] CreateCaptureChannels()
        {
            var jesdChipMetaInformation = new DataMetaInformation();

            // Fixed sample-count choices from 32 up to 4M (4,194,304).
            IEnumerable<EnumerationElement<BigInteger>> SampleCountChoices = new[] {
              new EnumerationElement<BigInteger>("32", 32),
              new EnumerationElement<BigInteger>("256", 256),
              new EnumerationElement<BigInteger>("1K", 1024),
              new EnumerationElement<BigInteger>("16K", 1024*16),
              new EnumerationElement<BigInteger>("64K", 1024*64),
              new EnumerationElement<BigInteger>("128K", 1024*128),
              new EnumerationElement<BigInteger>("256K", 1024*256),
              new EnumerationElement<BigInteger>("512K", 1024*512),
              new EnumerationElement<BigInteger>("1M", 1024*1024),
              new EnumerationElement<BigInteger>("2M", 1024*1024*2),
              new EnumerationElement<BigInteger>("4M", 1024*1024*4)
            };
            var validatedSampleCount = this.CreateParameterEnum<BigInteger>("Sample Count", "validatedSampleCount",
                                ChipProperties.Cap_SampleCount,
                                SampleCountChoices,
                                Widgets.RadioButton);

            // Keeps the global sample count and the validated radio-button choice in sync.
            this.CreateBinding<BigInteger>(((StandardParametersBase)GlobalCaptureSettings)["samplecount"], validatedSampleCount);

            var adcResolution = ((StandardParametersBase)GlobalCaptureSettings)["resolution"] as IDeviceParameter<int>;

            // Whenever either pair's JESD N changes, resolution becomes the larger N and the bit
            // offset becomes 16 minus it. Example: N values of 14 and 12 give resolution 14 and
            // bit offset 2.
            InternalParameterBindings.CreateBinding(adcResolution, new[] { abControl.Jesd.Parameters.N, cdControl.Jesd.Parameters.N },
              new ActionConverter(
                (src, tgt) =>
                {
                    adcResolution.Data = Math.Max(abControl.Jesd.N, cdControl.Jesd.N);
                    GlobalCaptureSettings.BitOffset = 16 - adcResolution.Data;
                }));

            var refClockSource = new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("From Eval-Board (J201)", 0), new EnumerationElement<int>("From ADS Board (J3)", 1) });
            InternalParameters.Add(new VirtualParameter<int>("REFCLK Source", "REFCLKSource", 1, refClockSource, Widgets.RadioButton));

            this.CreateParameter("BandwidthPerDDC", "BandwidthPerDDC", 0M);

            // Encoding offers the values 2 and 6 and is bound to the global encoding setting.
            var encoding = this.CreateParameterEnum<int>("Encoding", "captureEncoding", 2, new[] { new EnumerationElement<int>("Two's Complement", 2), new EnumerationElement<int>("Offset Binary", 6) }, Widgets.RadioButton);
            this.CreateBinding<int>(Parameters[$"{VirtualParameterPrefix}encoding"], encoding);

            // The third argument is the channel index 0–3, which the metadata step below uses as
            // an array index; the last argument is 0 for the AB pair and 1 for the CD pair.
            var A = new MultiJesd204XDataSource(this, jesdChipMetaInformation, 0, abControl.Jesd.StandardJesdParameters, "Channel A",0);
            var B = new MultiJesd204XDataSource(this, jesdChipMetaInformation, 1, abControl.Jesd.StandardJesdParameters, "Channel B",0);
            var C = new MultiJesd204XDataSource(this, jesdChipMetaInformation, 2, cdControl.Jesd.StandardJesdParameters, "Channel C",1);
            var D = new MultiJesd204XDataSource(this, jesdChipMetaInformation, 3, cdControl.Jesd.StandardJesdParameters, "Channel D",1);

            // One shared NSR/VDR step is added to every channel when the display name contains
            // "AD6684".
            var samplecvt = new SampleConverter(StoreNsrVdrSettings);
            foreach (var channel in new[] { A, B, C, D })
            {
                // Each capture's metadata gets NCO frequency, ADC sample rate, decimation ratio,
                // complex-to-real flag and DDC state. DDC counts as on only when the pair's app
                // mode is neither NSR nor VDR.
                channel.AddConversionStep(
                    new SampleConverter(
                        (convertFrom, convertFromInfo, convertToInfo) =>
                        {
                            decimal[] NcoFreq = { abControl.Ddc0.NcoFreq, abControl.Ddc1.NcoFreq, cdControl.Ddc0.NcoFreq, cdControl.Ddc1.NcoFreq };
                            bool[] isComplexIn = { abControl.Ddc0.C2R, abControl.Ddc1.C2R, cdControl.Ddc0.C2R, cdControl.Ddc1.C2R };
                            bool[] isDDCEn = { (abControl.AppMode != ChipAppMode.NSR) && (abControl.AppMode != ChipAppMode.VDR),
                                                (abControl.AppMode != ChipAppMode.NSR) && (abControl.AppMode != ChipAppMode.VDR),
                                                (cdControl.AppMode != ChipAppMode.NSR) && (cdControl.AppMode != ChipAppMode.VDR),
                                                (cdControl.AppMode != ChipAppMode.NSR) && (cdControl.AppMode != ChipAppMode.VDR) };
                            decimal[] fs = { abControl.Fs, abControl.Fs, cdControl.Fs, cdControl.Fs };
                            int[] chipDec = { abControl.ChipDecimationRatio, abControl.ChipDecimationRatio, cdControl.ChipDecimationRatio, cdControl.ChipDecimationRatio };
                            var convToMetaInfo = convertToInfo as DataMetaInformation;

                            // All arrays hold four entries ordered A, B, C, D, so SourceId must be
                            // 0–3. A and B read AB-pair values (Ddc0 and Ddc1), while C and D read
                            // CD-pair values.
                            convToMetaInfo["NcoFrequency"] = NcoFreq[convToMetaInfo.SourceId];
                            convToMetaInfo["AdcSampleFrequency"] = fs[convToMetaInfo.SourceId];
                            // The decimation ratio comes from the "chip_dec_ratio" parameter,
                            // converted by ParameterCalculations.
                            convToMetaInfo["ChipDecimationRatio"] = ParameterCalculations.ConvertParameterToChipDecRatio((int)this.Parameters["chip_dec_ratio"].Data);

                            convToMetaInfo["IsComplexToRealConversionEnabled"] = isComplexIn[convToMetaInfo.SourceId];
                            convToMetaInfo["IsDDCOn"] = isDDCEn[convToMetaInfo.SourceId];
                            return convertFrom;
                        }), "Parameters needed for DDC analysis");

                if (DisplayNameOverride.Contains("AD6684"))
                {
                    channel.AddConversionStep(samplecvt, "Parameters needed for NSR and VDR analysis");
                }

                // Every global setting except the iscomplex and isenabled ids is bound per
                // channel, using its id without the virtual prefix.
                foreach (var param in GlobalCaptureSettings.Where(p => !p.UniqueId.Contains("iscomplex") && !p.UniqueId.Contains("isenabled")))
                {
                    channel.CaptureSettings.BindToGlobal(this, InternalParameterBindings,
                        param.UniqueId.Replace(VirtualParameterPrefix, string.Empty));
                }
            }

            return new[] { A, B, C, D };
        }
        #endregion

        #region Calculation helper methods

        /// <summary>
        /// Binds the global sample frequency to both pairs' fout, and the global iscomplex setting
        /// to both pairs' chipIOnly.
        /// </summary>
        private void BindStandardCaptureParameters()
        {
            IDeviceParameter parameter;

            //Bind sample frequency
            if (GlobalCaptureSettings.TryGetParameter("samplefreq", out parameter))
            {
                InternalParameterBindings.CreateBinding(parameter, new[] { abControl.Parameters.fout, cdControl.Parameters.fout },
                    new DecimalToDecimalConverter());
            }

            if (GlobalCaptureSettings.TryGetParameter("iscomplex", out parameter))
            {
                InternalParameterBindings.CreateBinding(parameter, new[] { abControl.Parameters.chipIOnly, cdControl.Parameters.chipIOnly },
                    new ActionConverter((provider, consumer) =>
                    {
                        var outsel = provider.GetFirst<int>();
                        // Example: AB app mode nonzero and an output selection of 0 yield true;
                        // any other selection yields false.
                        var src_primary = abControl.AppMode != 0 && outsel == 0;
                        consumer.SetFirst(src_primary);

                    }));
            }
        }
        #endregion
    }
}

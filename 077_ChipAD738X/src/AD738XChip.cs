/*
 * Models a capture device with up to four ADC channels whose defaults and limits depend on the
 * board name read at initialization. InitializeCaptureParameters first creates the board-dependent
 * SPI frequency parameter and registers the virtual parameters. It then calls WizardBinding and
 * builds channels A to D plus a disabled source with id 255. Last, it sets global capture defaults
 * and installs the capture and register controllers. WizardBinding links device parameters such as
 * OSR, OS_MODE, SDO, RES and REFSEL to virtual ones through converters, most of which recompute or
 * cap the maximum sample rate MaxFs. The long property region only casts entries of Parameters to
 * typed interfaces.
 */
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using System;
using System.Linq;
using System.Numerics;
using System.Collections.Generic;

namespace Chip.AD738X
{
    /// <summary>
    /// Chip model built on StandardCaptureChip. Instance fields hold UI-facing virtual parameters,
    /// and WizardBinding keeps them consistent with the device parameters in Parameters. The static
    /// validators at the bottom define each parameter's allowed values. Most logic branches on
    /// connectedBoard, so one class serves both two-channel and four-channel boards.
    /// </summary>
    public class AD738XChip : StandardCaptureChip
    {
        /// <summary>
        /// Board name copied from Info.Name at the start of InitializeCaptureParameters. Every
        /// converter in WizardBinding switches on it, either by exact name or by substring ("-4",
        /// "AD7383", "AD7384"), so it must be set before any binding runs. A null name would make
        /// the Contains calls throw NullReferenceException.
        /// </summary>
        public string connectedBoard;
        /// <summary>
        /// Left null by the field initializers and created in InitializeCaptureParameters, because
        /// both its default and its allowed values depend on connectedBoard. Its Data is in MHz
        /// (40, 60 or 80 per the validators). It selects the base throughput and the table column
        /// in the MaxFs converters.
        /// </summary>
        public VirtualParameter<int> spifreq;
        /// <summary>
        /// Used only as the default of the global "samplefreq" setting. 4,000,000 equals the 4000
        /// that heads every throughput table, multiplied by 1000, since those tables and MaxFs are
        /// in ksps.
        /// </summary>
        private decimal maxsamplefreq = new decimal(4000000);
        /// <summary>
        /// Sample-count choice offered in a combo box. samplecountvalidator restricts it to powers
        /// of two from 4096 to 524288, and the default 131072 is one of them. It is separate from
        /// the global "samplecount" capture setting, whose default is set to 65536 in
        /// InitializeCaptureParameters.
        /// </summary>
        public VirtualParameter<int> validatedSampleCount = new VirtualParameter<int>("Sample Count", "chkd-sample-count", 131072, samplecountvalidator, Widgets.ComboBox);
        /// <summary>
        /// Oversampling ratio index for normal averaging, 0 to 5 per OsrValidator (Disabled, 2X,
        /// 4X, 8X, 16X, 32X). The MaxFs converters use it as an exponent: index n divides the base
        /// throughput by 2^n. For example, index 3 (8X) turns 4000 into 500 before the SDO divisor
        /// is applied.
        /// </summary>
        public VirtualParameter<int> Os_ratio = new VirtualParameter<int>("Over Sampling Ratio", "OSR_Ratio", 0, OsrValidator, Widgets.ComboBox);
        /// <summary>
        /// Ratio index used instead of Os_ratio while OS_MODE is 1. OsrRollingValidator allows only
        /// 0 to 3 (up to 8X), which matches the OSR &gt; 3 checks in WizardBinding. The
        /// rolling-mode MaxFs formulas do not divide by this ratio. It affects RES_Visible and the
        /// value written back to OSR.
        /// </summary>
        public VirtualParameter<int> Os_ratio_rolling = new VirtualParameter<int>("Over Sampling Ratio for Rolling Averaging", "OSR_Ratio_Rolling", 0, OsrRollingValidator, Widgets.ComboBox);
        public VirtualParameter<int> Os_mode = new VirtualParameter<int>("OSR Mode", "OSR_Mode", 0, Widgets.ComboBox);
        /// <summary>
        /// Os_mode_bool and Os_mode_complement are set as an opposite pair by the first
        /// WizardBinding converter. OS_MODE 1 (rolling) gives true and false; any other mode gives
        /// false and true. Their defaults, false and true, match the non-rolling state.
        /// </summary>
        public VirtualParameter<bool> Os_mode_bool = new VirtualParameter<bool>("OSR Bool", "OSR_Bool", false);
        public VirtualParameter<bool> Os_mode_complement = new VirtualParameter<bool>("OSR Mode Complement", "OSR_Comp", true);
        /// <summary>
        /// Maximum sample rate in ksps, default 5000, limited by throughput_v to 5 through 5000 in
        /// steps of 1. The first WizardBinding converter assigns it from a formula. The reverse
        /// converter and the last binding lower it only when it exceeds the cap they compute.
        /// </summary>
        public VirtualParameter<decimal> MaxFs = new VirtualParameter<decimal>("Sampling Frequency(ksps)", "Max_Fs",new decimal(5000),throughput_v, Widgets.TextBox);
        /// <summary>
        /// Reference used for the display-scale default at initialization. Its binding sets it to
        /// calcVoltage, halved on some boards.
        /// </summary>
        public VirtualParameter<double> Refvoltage = new VirtualParameter<double>("Reference Voltage", "RefVolt", 3.3, RefVoltageValidator, Widgets.TextBox);
        /// <summary>
        /// Reference voltage chosen by REFSEL through its binding (2.5 or 3.3). Refvoltage is
        /// derived from it, so the two differ only on the boards that halve it.
        /// </summary>
        public VirtualParameter<double> calcVoltage = new VirtualParameter<double>("Actual Voltage", "ActVolt", 3.3, RefVoltageValidator, Widgets.TextBox);
        /// <summary>
        /// Receives the SDO value at the end of the first WizardBinding converter, so it follows
        /// Parameters["SDO"] whenever that converter runs. The default 0 applies until then.
        /// </summary>
        public VirtualParameter<int> SDO_mode = new VirtualParameter<int>("SDO Mode", "SDO_Mode", 0, Widgets.ComboBox);
        public VirtualParameter<bool> RES_Boost = new VirtualParameter<bool>("RES Boost", "RES_Boost", false, Widgets.ComboBox);
        /// <summary>
        /// Computed, not user-set. Its binding makes it true whenever the active oversampling ratio
        /// is nonzero: Os_ratio in normal mode, Os_ratio_rolling in rolling mode.
        /// </summary>
        public VirtualParameter<bool> RES_Visible = new VirtualParameter<bool>("RES Visible", "RES_Visible", false);
        /// <summary>
        /// ChipValidator lists the permitted codes, each paired with a board label. Nothing in this
        /// class derives Chip_SEL from connectedBoard, so the two are set independently.
        /// </summary>
        public VirtualParameter<int> Chip_SEL = new VirtualParameter<int>("Chip SEL", "Chip_SEL", 0,ChipValidator);
        /// <summary>
        /// Starts true. Its binding sets it false only while SDO equals 1.
        /// </summary>
        public VirtualParameter<bool> sdobVisible = new VirtualParameter<bool>("sdobVisible", "sdobVisible", true);
        public VirtualParameter<bool> crcRead = new VirtualParameter<bool>("crcRead", "crcRead", false, Widgets.CheckBox);
        public VirtualParameter<bool> crcWrite = new VirtualParameter<bool>("crcWrite", "crcWrite", false, Widgets.CheckBox);
        public VirtualParameter<int> crcVal = new VirtualParameter<int>("crcVal", "crcVal", 0, Widgets.Label);
        public VirtualParameter<bool> alertIndicator = new VirtualParameter<bool>("alertIndicator", "alertIndicator", false, Widgets.CheckBox);
        /// <summary>
        /// User-facing switch bound both ways to ALERT_EN and SDO in WizardBinding. Setting it
        /// drives both fields, and it reads back true only when both are 1.
        /// </summary>
        public VirtualParameter<bool> alertEnable = new VirtualParameter<bool>("alertEnable", "alertEnable", false, Widgets.CheckBox);
        public VirtualParameter<bool> channelSelect = new VirtualParameter<bool>("channelSelect", "channelSelect", true, Widgets.ToggleSwitch);
        /// <summary>
        /// Linked to the device's SEQ parameter through BoolToIntConverter, but only if a SEQ
        /// parameter is found when WizardBinding runs.
        /// </summary>
        public VirtualParameter<bool> sequencer = new VirtualParameter<bool>("sequencer", "sequencer", false, Widgets.CheckBox);
        public VirtualParameter<bool> sequencerSoftware= new VirtualParameter<bool>("sequencerSoftware", "sequencerSoftware", false, Widgets.CheckBox);

        /// <summary>
        /// The body is empty. In C# the field initializers above run before the base constructor is
        /// entered, so the virtual parameters and static validators already exist if the base class
        /// calls overridden setup methods during construction. spifreq and connectedBoard stay
        /// unset until InitializeCaptureParameters runs.
        /// </summary>
        public AD738XChip(IAnalyzerFactory factory)
        : base(factory)
        {

        }
        /// <summary>
        /// Builds the capture configuration in a fixed order: board name, SPI frequency parameter,
        /// registration, bindings, data sources, channel flags, board-dependent global defaults,
        /// display scale, capture controller, RefreshBindings, register controller. Later steps
        /// read values set by earlier ones, such as the resolution default used for the display
        /// scale, so the order must be kept.
        /// </summary>
        protected override void InitializeCaptureParameters()
        {
            // Sources are collected in a list and passed to InitializeChannels as an array.
            // Indexes 0 to 3 of this list equal the channel ids given to the four DeviceDataSource
            // objects, and the IsEnabled assignments below rely on that.
            List<DeviceDataSource> dataSources = new List<DeviceDataSource>();
            DataMetaInformation metaData = new DataMetaInformation();
            // Must be assigned first, because the spifreq constructor on the next line and every
            // board switch here and in WizardBinding's converters read it.
            connectedBoard = Info.Name;
            // Default and validator depend on the board. ADAQ4370-4 starts at 40, and
            // SPIfreqvalidator70 offers only 40 MHz. Every other board starts at 80, with 40, 60
            // and 80 MHz offered.
            spifreq = new VirtualParameter<int>("SPI Frequency", "Fs", connectedBoard == "ADAQ4370-4" ? 40 : 80, connectedBoard == "ADAQ4370-4" ? SPIfreqvalidator70 : SPIfreqvalidator, Widgets.ComboBox);
            // Every virtual parameter is added here, before WizardBinding creates the bindings
            // that reference them.
            InternalParameters.Add(spifreq);
            InternalParameters.Add(Refvoltage);
            InternalParameters.Add(MaxFs);
            InternalParameters.Add(Os_ratio);
            InternalParameters.Add(Os_mode);
            InternalParameters.Add(SDO_mode);
            InternalParameters.Add(RES_Boost);
            InternalParameters.Add(validatedSampleCount);
            InternalParameters.Add(Chip_SEL);
            InternalParameters.Add(RES_Visible);
            InternalParameters.Add(calcVoltage);
            InternalParameters.Add(Os_mode_complement);
            InternalParameters.Add(Os_ratio_rolling);
            InternalParameters.Add(Os_mode_bool);
            InternalParameters.Add(sdobVisible);
            InternalParameters.Add(crcRead);
            InternalParameters.Add(crcWrite);
            InternalParameters.Add(crcVal);
            InternalParameters.Add(sequencer);
            InternalParameters.Add(channelSelect);
            InternalParameters.Add(alertIndicator);
            InternalParameters.Add(sequencerSoftware);
            InternalParameters.Add(alertEnable);

            // Bindings are created before the data sources exist. The channel-enable converter
            // registered for AD7386 and AD7388 looks up channels in Channels, which
            // InitializeChannels fills further down. RefreshBindings is called only after that.
            WizardBinding();

            // Creates channel sources with ids 0 to 3. Each receives the cast result of
            // metaData.Clone() and is bound to eight global capture settings. With
            // UseGlobalCaptureParameters set later, sample count, rate, encoding, resolution,
            // display scale and the rest are shared by all four channels.
            for (int i = 0; i < 4; ++i)
            {
                // 65 is the character code of 'A', so i = 0..3 yields the labels Channel A to
                // Channel D.
                var letter = char.ToString((char)(65 + i));
                dataSources.Add(new DeviceDataSource(this, (DataMetaInformation)metaData.Clone(), i, string.Format("Channel " + letter)));
                dataSources[i].CaptureSettings.BindToGlobal(this, InternalParameterBindings, "samplecount");
                dataSources[i].CaptureSettings.BindToGlobal(this, InternalParameterBindings, "samplefreq");
                dataSources[i].CaptureSettings.BindToGlobal(this, InternalParameterBindings, "bytespersample");
                dataSources[i].CaptureSettings.BindToGlobal(this, InternalParameterBindings, "encoding");
                dataSources[i].CaptureSettings.BindToGlobal(this, InternalParameterBindings, "displayunits");
                dataSources[i].CaptureSettings.BindToGlobal(this, InternalParameterBindings, "resolution");
                dataSources[i].CaptureSettings.BindToGlobal(this, InternalParameterBindings, "updatemode");
                dataSources[i].CaptureSettings.BindToGlobal(this, InternalParameterBindings, "displayscale");
                
            }
            // Channels A and B are enabled on every board. C and D depend on the board switch that
            // follows.
            dataSources[0].CaptureSettings.IsEnabled = true;
            dataSources[1].CaptureSettings.IsEnabled = true;

            // Boards listed here get all four channels enabled. Any other name, including an
            // unrecognized one, leaves C and D disabled. AD7386 and AD7388 appear here, and for
            // them the CH and SEQ binding in WizardBinding later toggles which pair is enabled.
            switch (connectedBoard)
            {
                case "AD7388":
                case "AD7386":
                case "AD7380-4":
                case "ADAQ4380-4":
                case "ADAQ4381-4":
                case "ADAQ4370-4":
                case "AD7381-4":
                case "AD7383-4":
                case "AD7386-4":

                    dataSources[2].CaptureSettings.IsEnabled = true;
                    dataSources[3].CaptureSettings.IsEnabled = true;
                    break;
                default:
                    dataSources[2].CaptureSettings.IsEnabled = false;
                    dataSources[3].CaptureSettings.IsEnabled = false;
                    break;
            }

            // Extra source with channel id 255, labelled nullFF. It binds only bytes per sample,
            // encoding, resolution and sample count to the global settings. Unlike the four
            // channels, it starts disabled through a default value rather than through IsEnabled.
            var nullData = new NullDeviceDataSource(this, (DataMetaInformation)metaData.Clone(), 255, "nullFF");
            dataSources.Add(nullData);
            nullData.CaptureSettings.BindToGlobal(this, InternalParameterBindings, "bytespersample");
            nullData.CaptureSettings.BindToGlobal(this, InternalParameterBindings, "encoding");
            nullData.CaptureSettings.BindToGlobal(this, InternalParameterBindings, "resolution");
            nullData.CaptureSettings.BindToGlobal(this, InternalParameterBindings, "samplecount");
            nullData.CaptureSettings.SetDefaultValue("isenabled", false);

            // Five sources are registered: ids 0, 1, 2, 3 and 255. The ch0 to ch3 and ch255
            // properties at the end of the class use parameter names that carry these same ids.
            InitializeChannels(dataSources.ToArray());

            // Capture is configured as global, interleaved and parallel, without automatic
            // sequencing. The per-channel global bindings made above take effect through
            // UseGlobalCaptureParameters.
            ChannelConfiguration.UseGlobalCaptureParameters = true;
            ChannelConfiguration.AutoSequence = false;
            ChannelConfiguration.Interleaved = true;
            ChannelConfiguration.UseParallelCapture = true;

            // The global sample-count default is 65536, independent of validatedSampleCount's
            // default of 131072.
            GlobalCaptureSettings.SetDefaultValue("samplecount", 65536);
            // The global sample-frequency default comes from maxsamplefreq (4,000,000), not from
            // MaxFs, which the converters keep in ksps.
            GlobalCaptureSettings.SetDefaultValue("samplefreq", maxsamplefreq);
            // Two bytes per sample in two's complement covers every resolution chosen below (12,
            // 14 or 16 bits).
            GlobalCaptureSettings.SetDefaultValue("bytespersample", 2);
            GlobalCaptureSettings.SetDefaultValue("encoding", BinaryNumberFormat.TwosComplement);
            GlobalCaptureSettings.SetDefaultValue("displayunits", Units.Volts);

            // Exact-name matches give 14 bits for AD7384, AD7381, AD7381-4 and ADAQ4381-4, and 12
            // bits for AD7388. Every other name gets 16, including AD7383 and the -4 variants of
            // AD7380, AD7383 and AD7386.
            switch (connectedBoard)
            {
                case "AD7384":
                case "AD7381":
                case "AD7381-4":
                case "ADAQ4381-4":
                    GlobalCaptureSettings.SetDefaultValue("resolution", 14);
                    break;
                case "AD7388":
                    GlobalCaptureSettings.SetDefaultValue("resolution", 12);
                    break;
                default:
                    GlobalCaptureSettings.SetDefaultValue("resolution", 16);
                    break;


            }



            // Continuous update is the default for the four channels through their "updatemode"
            // global binding. The 255 source does not bind updatemode.
            GlobalCaptureSettings.SetDefaultValue("updatemode", CaptureUpdateMode.Continuous);
            // Display scale is volts per code: the reference spread over 2^(resolution-1) codes of
            // a signed value. For 16 bits the scalar is 32768, so a 3.3 V reference gives about
            // 0.0001007 V per code. Resolution is read back from GlobalCaptureSettings, so its
            // default must be set before this line.
            var scalar = Math.Pow(2, GlobalCaptureSettings.Resolution - 1);
            // Substring match, so names containing AD7383 or AD7384, including -4 variants, halve
            // the divisor. Example: AD7384 at 14 bits gives 8192 / 2 = 4096, and 3.3 / 4096 is
            // about 0.000806 V per code.
            scalar /= connectedBoard.Contains("AD7383") || connectedBoard.Contains("AD7384") ? 2 : 1;
            // Only a default is set here, from Refvoltage's current Data, which is 3.3 unless a
            // binding has already changed it.
            GlobalCaptureSettings.SetDefaultValue("displayscale", Refvoltage.Data / scalar);

            // The capture controller receives this chip and a StandardMultiChannelDemuxer built
            // for it, matching the interleaved multichannel configuration set above.
            var captureController = new SdpSupport.AD738XDataCaptureController(this, new StandardMultiChannelDemuxer(this));
            InitializeCaptureController(captureController);
            // Called after the channels, global defaults and capture controller are in place, so
            // converters that touch Channels or capture settings find those objects when the
            // bindings are refreshed.
            InternalParameterBindings.RefreshBindings();

            // Set up register addressing
            MemoryMap.InitializeRegisterController(new AD738XSPIRegisterController(this));
        }
        /// <summary>
        /// Registers the converters between device parameters and virtual parameters. In each
        /// CreateBinding call, the first argument lists what the converter writes and the second
        /// what it reads. In an ActionConverter with two lambdas, the second lambda runs the
        /// opposite way, reading the first list and writing the second. Several bindings act on
        /// MaxFs: the first forward converter assigns it, while the first reverse converter and the
        /// final binding only lower it.
        /// </summary>
        private void WizardBinding()
        {
            // Maximum throughput in ksps, used when RES is off on boards outside the AD7381/AD7388
            // group whose names lack -4. Rows are indexed by the OSR value 0 to 5. The column
            // comes from spifreq: 0 for 80 MHz, 1 for 60 MHz, 2 for any other value.
            int[,] maxThroughputs_80_83_86 = new int[,] {
                            {  4000, 3000, 2000 }, //No OSR
                            { 1739, 1500, 1000 }, // 2x OSR
                            { 835, 750, 500}, // 4x OSR
                            { 410, 375, 250}, // 8x OSR
                            { 187, 187,  125 }, //16x OSR
                            { 93, 93, 61 } //32x OSR
                 };
            // Same layout, used when RES is off on boards whose name contains -4, except AD7381-4,
            // which uses maxThroughputs_81. Column 0 of rows 1 to 5 holds lower values than the
            // non-quad table.
            int[,] maxThroughputs_80_quad = new int[,] {
                            {  4000, 3000, 2000 }, //No OSR
                            { 1000, 1500, 1000 }, // 2x OSR
                            { 500, 750, 500}, // 4x OSR
                            { 250, 375, 250}, // 8x OSR
                            { 125, 187,  125 }, //16x OSR
                            { 62, 93, 61 } //32x OSR
                 };
            // Same layout, used when RES is on for every board outside the AD7381, AD7381-4 and
            // AD7388 group, quad or not.
            int[,] maxThroughputs_80_83_86_RES = new int[,] {
                            {  4000, 3000, 2000 }, //No OSR
                            { 1739, 1304, 870 }, // 2x OSR
                            { 835, 652, 435}, // 4x OSR
                            { 410, 326, 217}, // 8x OSR
                            { 187, 163, 109 }, //16x OSR
                            { 93, 82, 54 } //32x OSR
                 };
            // Same layout, used for AD7381, AD7381-4 and AD7388 when RES is off.
            int[,] maxThroughputs_81 = new int[,]
            {
                            {  4000, 3000, 2000 }, //No OSR
                            { 2500, 1500, 1000 }, // 2x OSR
                            { 1250, 750, 500}, // 4x OSR
                            { 625, 187, 250}, // 8x OSR
                            { 312, 93, 125 }, //16x OSR
                            { 156, 46, 62  } //32x OSR
            };
            // Used for AD7381, AD7381-4 and AD7388 when RES is on.
            int[,] maxThroughputs_81_RES = new int[,]
            {
                            {  4000, 3000, 2000 }, //No OSR
                            { 2500, 1500, 1000 }, // 2x OSR
                            { 1250, 750, 500}, // 4x OSR
                            { 625, 187, 250}, // 8x OSR
                            { 312, 93, 125 }, //16x OSR
                            { 156, 46, 62  } //32x OSR
            };
            // Set the limit or range of allowable values for the internal
            // parameter, then use the wizard callback to update the parameter's
            // data based on the wizard page's selection.
            InternalParameterBindings.CreateBinding(
                new[]
                {
                    Parameters["OSR"],
                    this.MaxFs

                },
                new[]
                {
                    Parameters["OS_MODE"],
                    this.Os_ratio,
                    this.Os_ratio_rolling,
                    Parameters["SDO"],
                    this.spifreq
                },
                new ActionConverter((Source, target) =>
                {
                    // Forward converter. It reads OS_MODE, the two ratio parameters, SDO and
                    // spifreq. It writes OSR through target.SetFirst, and writes MaxFs and the OSR
                    // flag pair directly. SDO and OS_MODE are read from Parameters rather than
                    // from the Source provider.
                    int sdo = (int)Parameters["SDO"].Data;
                    int os_mode = (int)Parameters["OS_MODE"].Data;
                    int procData;
                    // Base throughput in ksps from the SPI frequency. The AD7381 group (AD7381,
                    // AD7381-4, AD7388, ADAQ4381-4) maps 25 to 2500 and 50 to 3750. Other boards
                    // map 25 to 2000 and 50 to 3000. Any other frequency gives 4000.
                    double throughput = 1;
                    switch (connectedBoard)
                    {
                        case "AD7381":
                        case "AD7381-4":
                        case "AD7388":
                        case "ADAQ4381-4":
                            throughput = spifreq.Data == 25 ? 2500 : (spifreq.Data == 50 ? 3750 : 4000);
                            break;
                        default:
                            throughput = spifreq.Data == 25 ? 2000 : (spifreq.Data == 50 ? 3000 : 4000);
                            break;
                    }

                    // Rolling mode (OS_MODE 1): MaxFs is the base throughput divided only by the
                    // SDO factor, with no oversampling divisor.
                    if (os_mode == 1)
                    {
                        switch (connectedBoard)
                        {
                            // Special case for chips that color between SDO options with limited IO.
                            case "AD7380-4":
                            case "ADAQ4380-4":
                            case "ADAQ4381-4":
                            case "ADAQ4370-4":
                            case "AD7381-4":
                            case "AD7383-4":
                                // These quad boards map SDO to a divisor: 2 gives 1, 0 gives 2,
                                // and 1 or any other value gives 4. With a 4000 base, SDO 0 gives
                                // 2000, SDO 2 gives 4000 and SDO 1 gives 1000.
                                switch (sdo)
                                {
                                    case 2:
                                        procData = 1;
                                        break;
                                    case 0:
                                        procData = 2;
                                        break;
                                    default:
                                        procData = 4;
                                        break;
                                }
                                MaxFs.Data = (decimal)(throughput / procData);
                                break;
                            default:
                                // Other boards divide by sdo + 1. SDO 0 keeps 4000, SDO 1 gives
                                // 2000, and SDO 2 gives about 1333.33, kept as a fraction in the
                                // decimal result.
                                MaxFs.Data = (decimal)(throughput / (sdo + 1));
                                break;
                        }
                        Os_mode_bool.Data = true;
                        Os_mode_complement.Data = false;
                        // SetFirst writes into the first entry of this binding's written list,
                        // OSR, so the device OSR follows the rolling ratio while rolling mode is
                        // selected.
                        target.SetFirst(Os_ratio_rolling.Data);

                    }
                    else
                    {
                        switch (connectedBoard)
                        {

                            // Special case for chips that color between SDO options with limited IO.
                            case "AD7380-4":
                            case "ADAQ4380-4":
                            case "ADAQ4381-4":
                            case "ADAQ4370-4":
                            case "AD7381-4":
                            case "AD7383-4":
                                switch (sdo)
                                {
                                    case 2:
                                        procData = 1;
                                        break;
                                    case 0:
                                        procData = 2;
                                        break;
                                    default:
                                        procData = 4;
                                        break;
                                }
                                // Normal mode divides by 2^Os_ratio and by the quad SDO factor.
                                // Example: AD7380-4 with a 4000 base, Os_ratio 2 (4X) and SDO 0
                                // gives 4000 / (4 * 2) = 500.
                                MaxFs.Data = (decimal)(throughput / (Math.Pow(2, Os_ratio.Data) * procData));
                                break;
                            default:
                                // Example for a two-channel board: base 4000, Os_ratio 3 (8X) and
                                // SDO 1 give 4000 / (8 * 2) = 250.
                                MaxFs.Data = (decimal)(throughput / (Math.Pow(2, Os_ratio.Data) * (sdo + 1)));
                                break;
                        }
                        Os_mode_bool.Data = false;
                        Os_mode_complement.Data = true;
                        // OSR receives Os_ratio in normal mode, so which ratio parameter feeds OSR
                        // depends on OS_MODE.
                        target.SetFirst(Os_ratio.Data);
                    }
                    // In rolling mode, an OSR index above 3 (beyond 8X) pins Os_ratio's range to
                    // 0..0 (a parameter's limits are its range validator's, as the ADC helpers set them).
                    if ((int)Parameters["OS_MODE"].Data == 1 && (int)Parameters["OSR"].Data > 3)
                    {
                        (Os_ratio.Validator as VirtualRangeValidator<int>)?.SetRange(0, 0);
                    }

                    // Update virtual parameter to match SDO and that will update SDO register

                    SDO_mode.Data = sdo;
                },
            (Source, target) =>
            {
                // Reverse converter. It reads OSR and copies it into whichever ratio parameter
                // matches OS_MODE. It then recomputes a rate cap and lowers MaxFs to that cap,
                // never raising it.
                int sdo = (int)Parameters["SDO"].Data;
                int os_mode = (int)Parameters["OS_MODE"].Data;
                decimal newMaxFs = 0;
                int procData;
                double throughput = 1;
                // Same board grouping as the forward converter, but any SPI frequency other than
                // 25 or 50 gives 4400 here instead of 4000. Example: on a two-channel board with
                // SDO 0 and no oversampling, this cap is 4400, while the forward direction assigns
                // 4000.
                switch (connectedBoard)
                {
                    case "AD7381":
                    case "AD7381-4":
                    case "AD7388":
                    case "ADAQ4381-4":
                        throughput = spifreq.Data == 25 ? 2500 : (spifreq.Data == 50 ? 3750 : 4400);
                        break;
                    default:
                        throughput = spifreq.Data == 25 ? 2000 : (spifreq.Data == 50 ? 3000 : 4400);
                        break;
                }

                // For OSR indexes above 3 (beyond 8X), the Os_ratio validator is narrowed if it is
                // a VirtualRangeValidator<int>. The ?. operator makes this step do nothing for any
                // other validator type. This check does not look at OS_MODE.
                if ((int)Parameters["OSR"].Data > 3)
                {
                    (Os_ratio.Validator as VirtualRangeValidator<int>)?.SetRange(0, 0);

                }
                // Rolling mode: OSR goes into Os_ratio_rolling, and the cap ignores oversampling,
                // dividing only by the SDO factor.
                if (os_mode == 1)
                {
                    Os_ratio_rolling.Data = (int)Parameters["OSR"].Data;
                    switch (connectedBoard)
                    {
                        // Special case for chips that color between SDO options with limited IO.
                        case "AD7380-4":
                        case "ADAQ4380-4":
                        case "ADAQ4381-4":
                        case "ADAQ4370-4":
                        case "AD7381-4":
                        case "AD7383-4":
                        // This list adds AD7386-4 to the forward converter's quad boards. SDO maps
                        // to the same divisors of 1, 2 or 4.
                        case "AD7386-4":
                            switch (sdo)
                            {
                                case 2:
                                    procData = 1;
                                    break;
                                case 0:
                                    procData = 2;
                                    break;
                                default:
                                    procData = 4;
                                    break;
                            }
                            newMaxFs = (decimal)(throughput / (procData));
                            break;
                        default:
                            newMaxFs = (decimal)(throughput / (sdo + 1));
                            break;
                    }


                }

                else
                {
                    // Normal mode: OSR goes into Os_ratio first, and the new value is then used as
                    // the exponent in the cap.
                    Os_ratio.Data = (int)Parameters["OSR"].Data;
                    switch (connectedBoard)
                    {
                        // Special case for chips that color between SDO options with limited IO.
                        case "AD7380-4":
                        case "ADAQ4380-4":
                        case "ADAQ4381-4":
                        case "ADAQ4370-4":
                        case "AD7381-4":
                        case "AD7383-4":
                        case "AD7386-4":
                            switch (sdo)
                            {
                                case 2:
                                    procData = 1;
                                    break;
                                case 0:
                                    procData = 2;
                                    break;
                                default:
                                    procData = 4;
                                    break;
                            }
                            // Example: AD7386-4 at SPI 80 (base 4400) with OSR 1 and SDO 2 gives
                            // 4400 / (2 * 1) = 2200.
                            newMaxFs = (decimal)(throughput / ((Math.Pow(2, Os_ratio.Data)) * procData));
                            break;
                        default:
                            // Example: AD7380 at SPI 60 (base 4400) with OSR 2 and SDO 0 gives
                            // 4400 / (4 * 1) = 1100.
                            newMaxFs = (decimal)(throughput / ((Math.Pow(2, Os_ratio.Data)) * (sdo + 1)));
                            break;
                    }
                }
                // Clamp only: a MaxFs at or below the cap is left as it is. MaxFs 5000 with cap
                // 1100 becomes 1100, but MaxFs 800 stays 800 even when the cap is higher.
                if (MaxFs.Data > newMaxFs) MaxFs.Data = newMaxFs;

            })
            );


            // Computes RES_Visible from the active ratio. It reads both ratio parameters, OS_MODE
            // and OSR.
            InternalParameterBindings.CreateBinding(RES_Visible,
                new[]
                {
                    this.Os_ratio,
                    this.Os_ratio_rolling,
                    Parameters["OS_MODE"],
                    Parameters["OSR"]


                },
                new ActionConverter((Source, target) =>
                {
                    // OS_MODE 0 is normal averaging, where Os_ratio decides; any other value takes
                    // the rolling branch and uses Os_ratio_rolling. A ratio of 0 (Disabled) hides
                    // RES, and any nonzero ratio shows it.
                    if ((int)Parameters["OS_MODE"].Data == 0)
                    {
                        if (Os_ratio.Data == 0)
                        {
                            RES_Visible.Data = false;
                        }
                        else
                        {
                            RES_Visible.Data = true;
                        }

                    }
                    else
                    {
                        if (Os_ratio_rolling.Data == 0)
                            RES_Visible.Data = false;
                        else
                            RES_Visible.Data = true;

                        if ((int)Parameters["OSR"].Data > 3)
                        {
                            Parameters["OSR"].SafeCast<int>(0);
                        }

                    }
                })
                );


            // Writes RES back to itself, forcing it to false whenever OSR is 0, so RES cannot stay
            // on while oversampling is disabled. Example: RES true with OSR 0 is written as false;
            // with OSR 2 it keeps its value.
            InternalParameterBindings.CreateBinding(
                Parameters["RES"],
                new[]
                {
                    Parameters["RES"],
                    this.Os_ratio,
                    Parameters["OSR"]
                },
                new ActionConverter((Source, target) =>
                {
                    bool res = Source.GetData<bool>("RES");
                    if ((int)Parameters["OSR"].Data == 0)
                    {
                        res = false;
                    }
                    target.SetFirst(res);
                })
            );
            // Derives calcVoltage from REFSEL: 0 gives 2.5 and any other value gives 3.3. The
            // result feeds the Refvoltage binding below.
            InternalParameterBindings.CreateBinding(calcVoltage,
                new[]
                {
                    Parameters["REFSEL"],

                },
                new ActionConverter((Source, target) =>
                {
                    double calcP = 0;
                    if (Source.GetData<int>("REFSEL") == 0)//ref voltage mode
                    {
                        calcP = 2.5;
                    }
                    else
                    {
                        calcP = 3.3;
                    }
                    target.SetFirst(calcP);
                })
        );

            // Refvoltage follows calcVoltage, halved by exact name for AD7383, AD7384, AD7388,
            // AD7386, AD7383-4 and AD7386-4. Example: REFSEL 0 on AD7386 gives calcVoltage 2.5 and
            // Refvoltage 1.25; on AD7380 both are 2.5.
            InternalParameterBindings.CreateBinding(Refvoltage,
        new[]
             {
                 this.calcVoltage,

             },
        new ActionConverter((Source, target) =>
        {
            switch (connectedBoard)
            {
                case "AD7383":
                case "AD7384":
                case "AD7383-4":
                case "AD7388":
                case "AD7386":
                case "AD7386-4":
                    Refvoltage.Data = calcVoltage.Data / 2;
                    break;
                default:
                    Refvoltage.Data = calcVoltage.Data;
                    break;
            }
        })
        );

            // SDOB visible

            InternalParameterBindings.CreateBinding(
                sdobVisible,
                Parameters["SDO"],
                 new ActionConverter((Source, target) =>
                 {
                     // sdobVisible is false only when SDO is 1, and true for every other value.
                     sdobVisible.Data = (int)Parameters["SDO"].Data == 1 ? false : true;
                 }));

            // SEQ is first looked up without the indexer. The binding is created only when that
            // lookup returns a parameter.
            var sequencerParameter = InternalParameters.FindParameter("SEQ", false);
            
            if (sequencerParameter != null)
            {
                // BoolToIntConverter links the int SEQ parameter with the bool sequencer checkbox.
                InternalParameterBindings.CreateBinding(InternalParameters["SEQ"], sequencer, new BoolToIntConverter());

            }

            // Check the indexing for if the Channel_sel is to be used to alert select ALERT masks
            if (!connectedBoard.Contains("-4"))
            {
                // For boards without -4 in the name, alertEnable drives ALERT_EN and SDO together.
                InternalParameterBindings.CreateBinding(
                              new[]
                              {
                        Parameters["ALERT_EN"],
                        Parameters["SDO"],
                              },
                              alertEnable,
                              new ActionConverter(
                              (IDeviceParameterDataProvider source, IDeviceParameterDataConsumer target) =>
                              {
                                  // Turning the alert on writes 1 to both ALERT_EN and SDO, and
                                  // turning it off writes 0 to both. SDO also feeds the MaxFs
                                  // converters, SDO_mode and sdobVisible, so this switch changes
                                  // them too. For example, turning it off on a two-channel board
                                  // sets SDO 0, so the forward converter divides by 1 instead of
                                  // 2.
                                  if (alertEnable.Data == true)
                                  {
                                      // alert is turned on it requires both the ALERT_EN mask and the SDO to be selected as ALERT
                                      target.SetData("ALERT_EN", 1);
                                      target.SetData("SDO", 1);

                                  }
                                  else
                                  {
                                      target.SetData("ALERT_EN", 0);
                                      target.SetData("SDO", 0);

                                  }
                              },
                              (IDeviceParameterDataProvider source, IDeviceParameterDataConsumer target) =>
                              {
                                  // Reverse direction: alertEnable reads true only when ALERT_EN
                                  // and SDO are both 1. Any other combination, such as ALERT_EN 1
                                  // with SDO 0, clears it.
                                  if ((int)Parameters["ALERT_EN"].Data == 1 && (int)Parameters["SDO"].Data == 1)
                                  {
                                      alertEnable.Data = true;
                                  }
                                  else
                                      alertEnable.Data = false;
                              }));
            }
            else
                InternalParameterBindings.CreateBinding(
                             new[]
                            {
                        Parameters["ALERT_EN"],
                        Parameters["SDO"],
                            },
                             alertEnable,
                                new ActionConverter(
                                (IDeviceParameterDataProvider source, IDeviceParameterDataConsumer target) =>
                                {
                                    // Boards with -4 in the name register the same pairing. Here
                                    // SDO 1 means a divisor of 4 in the final MaxFs binding.
                                    if (alertEnable.Data == true)
                                    {
                                        // alert is turned on it requires both the ALERT_EN mask and the SDO to be selected as ALERT
                                        target.SetData("ALERT_EN", 1);
                                        target.SetData("SDO", 1);
                                    }
                                    else
                                    {
                                        target.SetData("ALERT_EN", 0);
                                        target.SetData("SDO", 0);
                                    }
                                },
                                (IDeviceParameterDataProvider source, IDeviceParameterDataConsumer target) =>
                                {
                                    // Same read-back rule: alertEnable is true only when both
                                    // fields are 1.
                                    if ((int)Parameters["ALERT_EN"].Data == 1 && (int)Parameters["SDO"].Data == 1)
                                    {
                                        alertEnable.Data = true;
                                    }
                                    else
                                        alertEnable.Data = false;
                                }));

            // Sequencer Channel select - check if mux selection is used instead of SPI select

            if (connectedBoard == "AD7386" || connectedBoard == "AD7388")
            {
                // For AD7386 and AD7388, the enabled channel pair follows SEQ and CH. The
                // converter writes no parameter; it only changes channel IsEnabled flags. Each
                // Channels.First call throws InvalidOperationException if no channel has that id,
                // so it depends on InitializeChannels having registered ids 0 to 3.
                InternalParameterBindings.CreateBinding(
                     Parameters["CH"],
                         new[]
                         {
                        Parameters["CH"],
                        Parameters["SEQ"],
                         },
                              new ActionConverter((target, source) =>
                              {
                                  int tempch = (int)Parameters["CH"].Data;
                                  // SEQ 1 enables all four channels, whatever CH holds.
                                  if ((int)Parameters["SEQ"].Data == 1)
                                  {
                                      Channels.First(ch => ch.ChannelId == 0).CaptureSettings.IsEnabled = true;
                                      Channels.First(ch => ch.ChannelId == 1).CaptureSettings.IsEnabled = true;
                                      Channels.First(ch => ch.ChannelId == 2).CaptureSettings.IsEnabled = true;
                                      Channels.First(ch => ch.ChannelId == 3).CaptureSettings.IsEnabled = true;

                                  }
                                  else
                                  if (tempch == 0)
                                  {
                                      // Without the sequencer, CH 0 enables A and B and disables C
                                      // and D. Any other CH value enables C and D instead.
                                      Channels.First(ch => ch.ChannelId == 0).CaptureSettings.IsEnabled = true;
                                      Channels.First(ch => ch.ChannelId == 1).CaptureSettings.IsEnabled = true;
                                      Channels.First(ch => ch.ChannelId == 2).CaptureSettings.IsEnabled = false;
                                      Channels.First(ch => ch.ChannelId == 3).CaptureSettings.IsEnabled = false;
                                  }
                                  else
                                  {
                                      Channels.First(ch => ch.ChannelId == 0).CaptureSettings.IsEnabled = false;
                                      Channels.First(ch => ch.ChannelId == 1).CaptureSettings.IsEnabled = false;
                                      Channels.First(ch => ch.ChannelId == 2).CaptureSettings.IsEnabled = true;
                                      Channels.First(ch => ch.ChannelId == 3).CaptureSettings.IsEnabled = true;
                                  }

                              })
                               );
            }
            // Final MaxFs cap, taken from the throughput tables. It reads MaxFs, OSR, OS_MODE, SDO
            // and spifreq, and it also reads RES directly from Parameters. It only lowers MaxFs.
            InternalParameterBindings.CreateBinding(
                 MaxFs,
                 new[]
                 {
                        MaxFs,
                        Parameters["OSR"],
                        Parameters["OS_MODE"],
                        Parameters["SDO"],
                        this.spifreq
                 },
                      new ActionConverter((target, source) =>
                      {
                          // In rolling mode (OS_MODE 1) the cap ignores OSR and RES: 80 MHz gives
                          // 4000, 60 MHz gives 3000 and any other frequency gives 2000, before the
                          // SDO divisor below.
                          int[] maxThroughputs = { 4000, 3000, 2000 };
                          int newThroughput;
                          if ((int)Parameters["OS_MODE"].Data == 1)
                              newThroughput = spifreq.Data == 80 ? maxThroughputs[0] : (spifreq.Data == 60 ? maxThroughputs[1] : maxThroughputs[2]);
                          else if ((int)Parameters["RES"].Data == 0)//Value 0 off and 1 on in the mapping table
                          {
                              // RES off: the OSR value indexes a table row, so it must lie between
                              // 0 and 5, or the array access throws IndexOutOfRangeException.
                              // ADAQ4381-4 is not in this case list, so it falls to the default
                              // branch.
                              switch (connectedBoard)
                              {
                                  case "AD7381":
                                  case "AD7381-4":
                                  case "AD7388":
                                      // Example: AD7381 with OSR 3 at 60 MHz gives
                                      // maxThroughputs_81[3, 1] = 187.
                                      newThroughput = spifreq.Data == 80 ? maxThroughputs_81[(int)Parameters["OSR"].Data, 0] : (spifreq.Data == 60 ? maxThroughputs_81[(int)Parameters["OSR"].Data, 1] : maxThroughputs_81[(int)Parameters["OSR"].Data, 2]);
                                      break;
                                  default:
                                      // Any other name containing -4 uses the quad table. Example:
                                      // AD7380-4 with OSR 2 at 80 MHz gives
                                      // maxThroughputs_80_quad[2, 0] = 500.
                                      if (connectedBoard.Contains("-4"))
                                      {
                                          newThroughput = spifreq.Data == 80 ? maxThroughputs_80_quad[(int)Parameters["OSR"].Data, 0] : (spifreq.Data == 60 ? maxThroughputs_80_quad[(int)Parameters["OSR"].Data, 1] : maxThroughputs_80_quad[(int)Parameters["OSR"].Data, 2]);
                                      }
                                      else
                                      {
                                          // Example: AD7380 with OSR 1 at 80 MHz gives
                                          // maxThroughputs_80_83_86[1, 0] = 1739.
                                          newThroughput = spifreq.Data == 80
                                                                ? maxThroughputs_80_83_86[(int)Parameters["OSR"].Data, 0]
                                                                : (spifreq.Data == 60
                                                                    ? maxThroughputs_80_83_86[(int)Parameters["OSR"].Data, 1]
                                                                    : maxThroughputs_80_83_86[(int)Parameters["OSR"].Data, 2]);
                                      }
                                      break;
                              }
                          }
                          else
                          {
                              // RES on: the AD7381 group uses maxThroughputs_81_RES, and every
                              // other board, including -4 ones, uses maxThroughputs_80_83_86_RES.
                              // Example: AD7383 with OSR 2 at 60 MHz gives 652.
                              switch (connectedBoard)
                              {
                                  case "AD7381":
                                  case "AD7381-4":
                                  case "AD7388":
                                      newThroughput = spifreq.Data == 80 ? maxThroughputs_81_RES[(int)Parameters["OSR"].Data, 0] : (spifreq.Data == 60 ? maxThroughputs_81_RES[(int)Parameters["OSR"].Data, 1] : maxThroughputs_81_RES[(int)Parameters["OSR"].Data, 2]);
                                      break;
                                  default:
                                      newThroughput = spifreq.Data == 80 ? maxThroughputs_80_83_86_RES[(int)Parameters["OSR"].Data, 0] : (spifreq.Data == 60 ? maxThroughputs_80_83_86_RES[(int)Parameters["OSR"].Data, 1] : maxThroughputs_80_83_86_RES[(int)Parameters["OSR"].Data, 2]);
                                      break;
                              }
                          }

                          // SDO divisor in integer arithmetic. For names with -4, SDO 2 keeps the
                          // value, SDO 0 halves it and any other value quarters it. Other boards
                          // halve it only for SDO 1. Truncation examples: 187 with SDO 1 on AD7381
                          // becomes 93, and 61 with SDO 1 on a quad board becomes 15.
                          if (connectedBoard.Contains("-4"))
                          {
                                switch ((int)Parameters["SDO"].Data)
                                {
                                    case 2:
                                        break;
                                    case 0:
                                        newThroughput /= 2;
                                        break;
                                    default:
                                        newThroughput /= 4;
                                        break;
                                }
                           }
                           else
                                     if ((int)Parameters["SDO"].Data == 1)
                                         newThroughput /= 2;

                              // The int cap is compared with the decimal MaxFs. Example: AD7380
                              // with OSR 1, 80 MHz and SDO 0 gives a cap of 1739, so a MaxFs of
                              // 5000 becomes 1739.
                              if (MaxFs.Data > newThroughput)
                              MaxFs.Data = newThroughput;
                      })
                       );
        }
        #region "Parameters"
        /// <summary>
        /// Each property in this region casts an entry of Parameters to a typed interface on every
        /// read. If the stored parameter's type differs from the requested
        /// IDeviceParameter&lt;T&gt;, the cast throws InvalidCastException. Keys such as SDO, RES,
        /// OSR and OS_MODE are the same ones the converters read through Parameters.
        /// </summary>
        public IDeviceParameter<int> PMODE
        {
            get { return (IDeviceParameter<int>)this.Parameters["PMODE"]; }
        }
        public IDeviceParameter<int> AL_D_HIGH
        {
            get { return (IDeviceParameter<int>)this.Parameters["AL_D_HIGH"]; }
        }
        public IDeviceParameter<int> REFSEL
        {
            get { return (IDeviceParameter<int>)this.Parameters["REFSEL"]; }
        }
        public IDeviceParameter<int> SDO
        {
            get { return (IDeviceParameter<int>)this.Parameters["SDO"]; }
        }
        public IDeviceParameter<int> RES
        {
            get { return (IDeviceParameter<int>)this.Parameters["RES"]; }
        }
        public IDeviceParameter<int> SETUP_F
        {
            get { return (IDeviceParameter<int>)this.Parameters["SETUP_F"]; }
        }
        public IDeviceParameter<int> READB
        {
            get { return (IDeviceParameter<int>)this.Parameters["READB"]; }
        }
        /// <summary>
        /// Entries whose keys are Addressing or Addressing with a .N suffix are exposed as byte
        /// parameters, while most other device entries here are int.
        /// </summary>
        public IDeviceParameter<byte> Addressingx462
        {
            get { return (IDeviceParameter<byte>)this.Parameters["Addressing.2"]; }
        }
        public IDeviceParameter<int> AL_A_LOW
        {
            get { return (IDeviceParameter<int>)this.Parameters["AL_A_LOW"]; }
        }
        public IDeviceParameter<int> AL_A_HIGH
        {
            get { return (IDeviceParameter<int>)this.Parameters["AL_A_HIGH"]; }
        }
        public IDeviceParameter<int> AL_B_LOW
        {
            get { return (IDeviceParameter<int>)this.Parameters["AL_B_LOW"]; }
        }
        public IDeviceParameter<int> AL_B_HIGH
        {
            get { return (IDeviceParameter<int>)this.Parameters["AL_B_HIGH"]; }
        }
        public IDeviceParameter<int> AL_C_LOW
        {
            get { return (IDeviceParameter<int>)this.Parameters["AL_C_LOW"]; }
        }
        public IDeviceParameter<int> AL_C_HIGH
        {
            get { return (IDeviceParameter<int>)this.Parameters["AL_C_HIGH"]; }
        }
        public IDeviceParameter<int> AL_D_LOW
        {
            get { return (IDeviceParameter<int>)this.Parameters["AL_D_LOW"]; }
        }
        public IDeviceParameter<int> ALERT_EN
        {
            get { return (IDeviceParameter<int>)this.Parameters["ALERT_EN"]; }
        }
        public IDeviceParameter<int> CRCW_F
        {
            get { return (IDeviceParameter<int>)this.Parameters["CRCW_F"]; }
        }

        public IDeviceParameter<int> CRC_R
        {
            get { return (IDeviceParameter<int>)this.Parameters["CRC_R"]; }
        }

        public IDeviceParameter<int> CRC_W
        {
            get { return (IDeviceParameter<int>)this.Parameters["CRC_W"]; }
        }
        public IDeviceParameter<byte> Addressingx463
        {
            get { return (IDeviceParameter<byte>)this.Parameters["Addressing.3"]; }
        }
        /// <summary>
        /// ALERT_LOW and ALERT_HIGH are BigInteger-typed, unlike the per-channel AL_* entries,
        /// which are int.
        /// </summary>
        public IDeviceParameter<BigInteger> ALERT_LOW
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["ALERT_LOW"]; }
        }
        public IDeviceParameter<int> OSR
        {
            get { return (IDeviceParameter<int>)this.Parameters["OSR"]; }
        }
        public IDeviceParameter<int> OS_MODE
        {
            get { return (IDeviceParameter<int>)this.Parameters["OS_MODE"]; }
        }
        public IDeviceParameter<byte> Addressingx464
        {
            get { return (IDeviceParameter<byte>)this.Parameters["Addressing.4"]; }
        }
        public IDeviceParameter<byte> Addressing
        {
            get { return (IDeviceParameter<byte>)this.Parameters["Addressing"]; }
        }
        public IDeviceParameter<BigInteger> ALERT_HIGH
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["ALERT_HIGH"]; }
        }
        public IDeviceParameter<byte> RESET
        {
            get { return (IDeviceParameter<byte>)this.Parameters["RESET"]; }
        }
        public IDeviceParameter<byte> Addressingx465
        {
            get { return (IDeviceParameter<byte>)this.Parameters["Addressing.5"]; }
        }
        /// <summary>
        /// In keys prefixed virtual-parameter-, the suffix matches either a VirtualParameter
        /// field's second constructor argument, such as OSR_Ratio, or a capture setting name used
        /// in InitializeCaptureParameters, such as samplefreq.
        /// </summary>
        public IDeviceParameter<bool> virtual_parameter_interleaved
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-interleaved"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_usestreaming
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-usestreaming"]; }
        }
        public IDeviceParameter<int> virtual_parameter_streamingbufferbytesize
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-streamingbufferbytesize"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_useparallelcapture
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-useparallelcapture"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_useglobalcaptureparameters
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-useglobalcaptureparameters"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_autosequence
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-autosequence"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_bypassdemuxer
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-bypassdemuxer"]; }
        }
        public IDeviceParameter<int> virtual_parameter_captureinterval
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-captureinterval"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_isenabled
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-isenabled"]; }
        }
        public IDeviceParameter<int> virtual_parameter_resolution
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-resolution"]; }
        }
        public IDeviceParameter<int> virtual_parameter_bitoffset
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-bitoffset"]; }
        }

        public IDeviceParameter<int> virtual_parameter_bytespersample
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-bytespersample"]; }
        }

        /// <summary>
        /// Decimal-typed, like the maxsamplefreq value assigned as the samplefreq default.
        /// </summary>
        public IDeviceParameter<decimal> virtual_parameter_samplefreq
        {
            get { return (IDeviceParameter<decimal>)this.Parameters["virtual-parameter-samplefreq"]; }
        }

        public IDeviceParameter<double> virtual_parameter_displayscale
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-displayscale"]; }
        }
        public IDeviceParameter<double> virtual_parameter_displayoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-displayoffset"]; }
        }
        /// <summary>
        /// BigInteger-typed, even though the global default is given as the int 65536.
        /// </summary>
        public IDeviceParameter<BigInteger> virtual_parameter_samplecount
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-samplecount"]; }
        }
        public IDeviceParameter<int> virtual_parameter_encoding
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-encoding"]; }
        }
        public IDeviceParameter<int> virtual_parameter_updatemode
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-updatemode"]; }
        }
        public IDeviceParameter<int> virtual_parameter_displayunits
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-displayunits"]; }
        }
        public IDeviceParameter<int> virtual_parameter_unitsprefix
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-unitsprefix"]; }
        }
        public IDeviceParameter<string> virtual_parameter_tag
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-tag"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_iscomplex
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-iscomplex"]; }
        }
        public IDeviceParameter<int> virtual_parameter_timeout
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-timeout"]; }
        }
        public IDeviceParameter<double> virtual_parameter_timeoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-timeoffset"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_enablecontinuouscapturelimit
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-enablecontinuouscapturelimit"]; }
        }
        public IDeviceParameter<BigInteger> virtual_parameter_continuouscapturelimit
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-continuouscapturelimit"]; }
        }
        public IDeviceParameter<string> virtual_parameter_strokedasharray
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-strokedasharray"]; }
        }
        public IDeviceParameter<int> virtual_parameter_strokethickness
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-strokethickness"]; }
        }
        public IDeviceParameter<string> virtual_parameter_pointmarker
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-pointmarker"]; }
        }
        public IDeviceParameter<int> virtual_parameter_decimalplaces
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-decimalplaces"]; }
        }

        /// <summary>
        /// Fs is the key of spifreq, so this reads the SPI frequency, not the sample rate. The
        /// sample-rate limit is Max_Fs.
        /// </summary>
        public IDeviceParameter<int> virtual_parameter_Fs
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-Fs"]; }
        }
        public IDeviceParameter<double> virtual_parameter_RefVolt
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-RefVolt"]; }
        }
        /// <summary>
        /// Max_Fs is the key of the MaxFs field, the ksps limit maintained by the WizardBinding
        /// converters.
        /// </summary>
        public IDeviceParameter<decimal> virtual_parameter_Max_Fs
        {
            get { return (IDeviceParameter<decimal>)this.Parameters["virtual-parameter-Max_Fs"]; }
        }
        public IDeviceParameter<int> virtual_parameter_OSR_Ratio
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-OSR_Ratio"]; }
        }
        public IDeviceParameter<int> virtual_parameter_OSR_Mode
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-OSR_Mode"]; }
        }

        public IDeviceParameter<int> virtual_parameter_SDO_Mode
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-SDO_Mode"]; }
        }


        public IDeviceParameter<bool> virtual_parameter_RES_Boost
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-RES_Boost"]; }
        }
        /// <summary>
        /// chkd-sample-count is the key of validatedSampleCount, not of the global samplecount
        /// setting.
        /// </summary>
        public IDeviceParameter<int> virtual_parameter_chkd_sample_count
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-chkd-sample-count"]; }
        }
        public IDeviceParameter<int> virtual_parameter_Chip_SEL
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-Chip_SEL"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_RES_Visible
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-RES_Visible"]; }
        }
        public IDeviceParameter<double> virtual_parameter_ActVolt
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ActVolt"]; }
        }


        public IDeviceParameter<bool> virtual_parameter_OSR_Comp
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-OSR_Comp"]; }
        }
        public IDeviceParameter<int> virtual_parameter_OSR_Ratio_Rolling
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-OSR_Ratio_Rolling"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_OSR_Bool
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-OSR_Bool"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_sdobVisible
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-sdobVisible"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_crcRead
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-crcRead"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_crcWrite
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-crcWrite"]; }
        }
        public IDeviceParameter<int> virtual_parameter_crcVal
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-crcVal"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_sequencer
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-sequencer"]; }
        }

        public IDeviceParameter<bool> virtual_parameter_channelSelect
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-channelSelect"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_alertIndicator
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-alertIndicator"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_sequencerSoftware
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-sequencerSoftware"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_alertEnable
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-alertEnable"]; }
        }

        /// <summary>
        /// Per-channel entries for channel id 0 (Channel A). The ch1, ch2 and ch3 groups follow the
        /// same pattern for channels B, C and D.
        /// </summary>
        public IDeviceParameter<int> virtual_parameter_ch0_captureinterval
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch0-captureinterval"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch0_isenabled
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch0-isenabled"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch0_resolution
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch0-resolution"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch0_bitoffset
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch0-bitoffset"]; }
        }

        public IDeviceParameter<int> virtual_parameter_ch0_bytespersample
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch0-bytespersample"]; }
        }

        public IDeviceParameter<decimal> virtual_parameter_ch0_samplefreq
        {
            get { return (IDeviceParameter<decimal>)this.Parameters["virtual-parameter-ch0-samplefreq"]; }
        }

        public IDeviceParameter<double> virtual_parameter_ch0_displayscale
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch0-displayscale"]; }
        }
        public IDeviceParameter<double> virtual_parameter_ch0_displayoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch0-displayoffset"]; }
        }
        public IDeviceParameter<BigInteger> virtual_parameter_ch0_samplecount
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-ch0-samplecount"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch0_encoding
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch0-encoding"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch0_updatemode
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch0-updatemode"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch0_displayunits
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch0-displayunits"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch0_unitsprefix
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch0-unitsprefix"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch0_tag
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch0-tag"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch0_iscomplex
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch0-iscomplex"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch0_timeout
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch0-timeout"]; }
        }
        public IDeviceParameter<double> virtual_parameter_ch0_timeoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch0-timeoffset"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch0_enablecontinuouscapturelimit
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch0-enablecontinuouscapturelimit"]; }
        }
        public IDeviceParameter<BigInteger> virtual_parameter_ch0_continuouscapturelimit
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-ch0-continuouscapturelimit"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch0_strokedasharray
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch0-strokedasharray"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch0_strokethickness
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch0-strokethickness"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch0_pointmarker
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch0-pointmarker"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch0_decimalplaces
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch0-decimalplaces"]; }
        }

        /// <summary>
        /// Channel id 1 (Channel B), which InitializeCaptureParameters enables on every board.
        /// </summary>
        public IDeviceParameter<int> virtual_parameter_ch1_captureinterval
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch1-captureinterval"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch1_isenabled
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch1-isenabled"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch1_resolution
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch1-resolution"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch1_bitoffset
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch1-bitoffset"]; }
        }

        public IDeviceParameter<int> virtual_parameter_ch1_bytespersample
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch1-bytespersample"]; }
        }

        public IDeviceParameter<decimal> virtual_parameter_ch1_samplefreq
        {
            get { return (IDeviceParameter<decimal>)this.Parameters["virtual-parameter-ch1-samplefreq"]; }
        }

        public IDeviceParameter<double> virtual_parameter_ch1_displayscale
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch1-displayscale"]; }
        }
        public IDeviceParameter<double> virtual_parameter_ch1_displayoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch1-displayoffset"]; }
        }
        public IDeviceParameter<BigInteger> virtual_parameter_ch1_samplecount
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-ch1-samplecount"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch1_encoding
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch1-encoding"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch1_updatemode
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch1-updatemode"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch1_displayunits
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch1-displayunits"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch1_unitsprefix
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch1-unitsprefix"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch1_tag
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch1-tag"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch1_iscomplex
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch1-iscomplex"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch1_timeout
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch1-timeout"]; }
        }
        public IDeviceParameter<double> virtual_parameter_ch1_timeoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch1-timeoffset"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch1_enablecontinuouscapturelimit
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch1-enablecontinuouscapturelimit"]; }
        }
        public IDeviceParameter<BigInteger> virtual_parameter_ch1_continuouscapturelimit
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-ch1-continuouscapturelimit"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch1_strokedasharray
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch1-strokedasharray"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch1_strokethickness
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch1-strokethickness"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch1_pointmarker
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch1-pointmarker"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch1_decimalplaces
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch1-decimalplaces"]; }
        }

        /// <summary>
        /// Channel id 2 (Channel C). Its IsEnabled depends on the board, and for AD7386 and AD7388
        /// on CH and SEQ.
        /// </summary>
        public IDeviceParameter<int> virtual_parameter_ch2_captureinterval
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch2-captureinterval"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch2_isenabled
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch2-isenabled"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch2_resolution
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch2-resolution"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch2_bitoffset
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch2-bitoffset"]; }
        }

        public IDeviceParameter<int> virtual_parameter_ch2_bytespersample
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch2-bytespersample"]; }
        }

        public IDeviceParameter<decimal> virtual_parameter_ch2_samplefreq
        {
            get { return (IDeviceParameter<decimal>)this.Parameters["virtual-parameter-ch2-samplefreq"]; }
        }

        public IDeviceParameter<double> virtual_parameter_ch2_displayscale
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch2-displayscale"]; }
        }
        public IDeviceParameter<double> virtual_parameter_ch2_displayoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch2-displayoffset"]; }
        }
        public IDeviceParameter<BigInteger> virtual_parameter_ch2_samplecount
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-ch2-samplecount"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch2_encoding
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch2-encoding"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch2_updatemode
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch2-updatemode"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch2_displayunits
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch2-displayunits"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch2_unitsprefix
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch2-unitsprefix"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch2_tag
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch2-tag"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch2_iscomplex
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch2-iscomplex"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch2_timeout
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch2-timeout"]; }
        }
        public IDeviceParameter<double> virtual_parameter_ch2_timeoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch2-timeoffset"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch2_enablecontinuouscapturelimit
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch2-enablecontinuouscapturelimit"]; }
        }
        public IDeviceParameter<BigInteger> virtual_parameter_ch2_continuouscapturelimit
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-ch2-continuouscapturelimit"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch2_strokedasharray
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch2-strokedasharray"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch2_strokethickness
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch2-strokethickness"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch2_pointmarker
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch2-pointmarker"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch2_decimalplaces
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch2-decimalplaces"]; }
        }
        /// <summary>
        /// Channel id 3 (Channel D), enabled by default only on the boards listed in
        /// InitializeCaptureParameters' four-channel switch.
        /// </summary>
        public IDeviceParameter<int> virtual_parameter_ch3_captureinterval
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch3-captureinterval"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch3_isenabled
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch3-isenabled"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch3_resolution
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch3-resolution"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch3_bitoffset
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch3-bitoffset"]; }
        }

        public IDeviceParameter<int> virtual_parameter_ch3_bytespersample
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch3-bytespersample"]; }
        }

        public IDeviceParameter<decimal> virtual_parameter_ch3_samplefreq
        {
            get { return (IDeviceParameter<decimal>)this.Parameters["virtual-parameter-ch3-samplefreq"]; }
        }

        public IDeviceParameter<double> virtual_parameter_ch3_displayscale
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch3-displayscale"]; }
        }
        public IDeviceParameter<double> virtual_parameter_ch3_displayoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch3-displayoffset"]; }
        }
        public IDeviceParameter<BigInteger> virtual_parameter_ch3_samplecount
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-ch3-samplecount"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch3_encoding
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch3-encoding"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch3_updatemode
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch3-updatemode"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch3_displayunits
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch3-displayunits"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch3_unitsprefix
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch3-unitsprefix"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch3_tag
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch3-tag"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch3_iscomplex
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch3-iscomplex"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch3_timeout
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch3-timeout"]; }
        }
        public IDeviceParameter<double> virtual_parameter_ch3_timeoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch3-timeoffset"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch3_enablecontinuouscapturelimit
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch3-enablecontinuouscapturelimit"]; }
        }
        public IDeviceParameter<BigInteger> virtual_parameter_ch3_continuouscapturelimit
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-ch3-continuouscapturelimit"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch3_strokedasharray
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch3-strokedasharray"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch3_strokethickness
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch3-strokethickness"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch3_pointmarker
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch3-pointmarker"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch3_decimalplaces
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch3-decimalplaces"]; }
        }
        /// <summary>
        /// Entries for the source with id 255, which starts disabled and shares only four settings
        /// with the global configuration.
        /// </summary>
        public IDeviceParameter<int> virtual_parameter_ch255_captureinterval
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch255-captureinterval"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch255_isenabled
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch255-isenabled"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch255_resolution
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch255-resolution"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch255_bitoffset
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch255-bitoffset"]; }
        }

        public IDeviceParameter<int> virtual_parameter_ch255_bytespersample
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch255-bytespersample"]; }
        }

        public IDeviceParameter<decimal> virtual_parameter_ch255_samplefreq
        {
            get { return (IDeviceParameter<decimal>)this.Parameters["virtual-parameter-ch255-samplefreq"]; }
        }

        public IDeviceParameter<double> virtual_parameter_ch255_displayscale
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch255-displayscale"]; }
        }
        public IDeviceParameter<double> virtual_parameter_ch255_displayoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch255-displayoffset"]; }
        }
        public IDeviceParameter<BigInteger> virtual_parameter_ch255_samplecount
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-ch255-samplecount"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch255_encoding
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch255-encoding"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch255_updatemode
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch255-updatemode"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch255_displayunits
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch255-displayunits"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch255_unitsprefix
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch255-unitsprefix"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch255_tag
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch255-tag"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch255_iscomplex
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch255-iscomplex"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch255_timeout
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch255-timeout"]; }
        }
        public IDeviceParameter<double> virtual_parameter_ch255_timeoffset
        {
            get { return (IDeviceParameter<double>)this.Parameters["virtual-parameter-ch255-timeoffset"]; }
        }
        public IDeviceParameter<bool> virtual_parameter_ch255_enablecontinuouscapturelimit
        {
            get { return (IDeviceParameter<bool>)this.Parameters["virtual-parameter-ch255-enablecontinuouscapturelimit"]; }
        }
        public IDeviceParameter<BigInteger> virtual_parameter_ch255_continuouscapturelimit
        {
            get { return (IDeviceParameter<BigInteger>)this.Parameters["virtual-parameter-ch255-continuouscapturelimit"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch255_strokedasharray
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch255-strokedasharray"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch255_strokethickness
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch255-strokethickness"]; }
        }
        public IDeviceParameter<string> virtual_parameter_ch255_pointmarker
        {
            get { return (IDeviceParameter<string>)this.Parameters["virtual-parameter-ch255-pointmarker"]; }
        }
        public IDeviceParameter<int> virtual_parameter_ch255_decimalplaces
        {
            get { return (IDeviceParameter<int>)this.Parameters["virtual-parameter-ch255-decimalplaces"]; }
        }

        #endregion


        /// <summary>
        /// Validation objects for enforcement of unique virtual parameter selections
        /// </summary>
        private static IValidator<decimal> throughput_v = new VirtualRangeValidator<decimal>(5, 5000, 1);
        /// <summary>
        /// The validators are static, so they exist before the instance field initializers that
        /// pass them to VirtualParameter constructors run. This one offers 40, 60 and 80 MHz. The
        /// throughput tables give 80 and 60 their own columns and put every other frequency in the
        /// third.
        /// </summary>
        private static IValidator<int> SPIfreqvalidator = new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("40 MHz", 40), new EnumerationElement<int>("60 MHz", 60), new EnumerationElement<int>("80 MHz", 80) });
        /// <summary>
        /// Single-choice list used for ADAQ4370-4, which is therefore limited to 40 MHz and to the
        /// third column of the throughput tables.
        /// </summary>
        private static IValidator<int> SPIfreqvalidator70 = new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("40 MHz", 40) });
        /// <summary>
        /// Six choices with indexes 0 to 5, matching the six rows of each throughput table. Each
        /// label shows the ratio 2^index.
        /// </summary>
        public static IValidator<int> OsrValidator = new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("Disabled", 0), new EnumerationElement<int>("2X", 1), new EnumerationElement<int>("4X", 2), new EnumerationElement<int>("8X", 3), new EnumerationElement<int>("16X", 4), new EnumerationElement<int>("32X", 5) });
        /// <summary>
        /// Rolling averaging stops at 8X, index 3. This is why WizardBinding treats OSR above 3
        /// specially in rolling mode.
        /// </summary>
        public static IValidator<int> OsrRollingValidator = new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("Disabled", 0), new EnumerationElement<int>("2X", 1), new EnumerationElement<int>("4X", 2), new EnumerationElement<int>("8X", 3) });
        /// <summary>
        /// Each Chip_SEL code is paired with a display label. Chip_SEL defaults to 0, the first
        /// entry.
        /// </summary>
        private static IValidator<int> ChipValidator = new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("AD7380", 0), new EnumerationElement<int>("AD7381", 1), new EnumerationElement<int>("AD7383", 3), new EnumerationElement<int>("AD7384", 4), new EnumerationElement<int>("AD7388", 8), new EnumerationElement<int>("AD7380-4", 40), new EnumerationElement<int>("AD7381-4", 41), new EnumerationElement<int>("AD7383-4", 43), new EnumerationElement<int>("AD7386-4", 46), new EnumerationElement<int>("AD7389-4", 49), new EnumerationElement<int>("ADADAQ4380-4", 480), new EnumerationElement<int>("ADADAQ4381-4", 481), new EnumerationElement<int>("ADADAQ4370-4", 470) });
        /// <summary>
        /// Powers of two from 4096 to 524288. Both validatedSampleCount's default (131072) and the
        /// global default (65536) are in the list.
        /// </summary>
        private static IValidator<int> samplecountvalidator = new VirtualEnumerationValidator<int>(new[] { 4096, 8192, 16384, 32768, 65536, 131072, 262144, 524288 });
        /// <summary>
        /// Range 1 to 3.3 in steps of 0.1, shared by Refvoltage and calcVoltage. Both values the
        /// calcVoltage binding produces, 2.5 and 3.3, fall inside it.
        /// </summary>
        private static IValidator<double> RefVoltageValidator = new VirtualRangeValidator<double>(1, 3.3, 0.1);
    }

}

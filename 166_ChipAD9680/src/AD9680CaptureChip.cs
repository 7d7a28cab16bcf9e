/*
 * Models a four-channel capture chip. Its memory-map parameters are extended with prefixed virtual
 * parameters for clocks, sample rates, DDC tuning, capture options and link status, and these are
 * wired through the internal binding system so that a change recomputes the values that depend on
 * it. The constructor attaches a JESD204B sub-device. InitializeCaptureParameters then builds the
 * parameters, the bindings, four JESD204B data sources and a capture controller in a fixed order,
 * because later steps look up parameters made by earlier ones. Each data source runs
 * ConvertProcessAnalysisLogic to copy current rate, decimation and DDC values into its metadata.
 * Bind mirrors global capture and JESD204B settings onto another chip instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reflection;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using Chip.GenericFpga.HadFpgaSupport;

namespace Chip.AD9680
{
    /// <summary>
    /// Implements IBindableChip through RefreshBindings and Bind; all parameter and channel setup
    /// happens when the base class calls InitializeCaptureParameters.
    /// </summary>
    public sealed class AD9680CaptureChip : StandardCaptureChip, IBindableChip{
        /// <summary>
        /// Parameter for the JESD settings
        /// </summary>
        public IDeviceParameterCollection JesdParameters => Jesd204BInterface.Parameters;

        /// <summary>
        /// Chip App Mode value (i. e. ddc enabled or not?)
        /// </summary>
        private IDeviceParameter<int> chipAppMode;

        /// <summary>
        /// Chip decimation ratio
        /// </summary>
        private IDeviceParameter<int> chipDecimationRatio;

        /// <summary>
        /// Fs paramerer
        /// </summary>
        private IDeviceParameter<decimal> fsParameter;


        /// <summary>
        /// Speed grade (dropping)
        /// </summary>
        private IDeviceParameter<int> speedGrade;

        /// <summary>
        /// The jesd204B interface sub device
        /// </summary>
        private readonly Jesd204BSubDevice jesd204BInterface;

        /// <summary>
        /// Just a prefix for non register parameter names
        /// </summary>
        private string p = "virtual-parameter-";

        /// <summary>
        /// Initializes a new instance of the <see cref="AD9680CaptureChip"/> class.
        /// </summary>
        /// <param name="factory">
        /// Factory to create analysis objects
        /// </param>
        public AD9680CaptureChip(IAnalyzerFactory factory) : base(factory, new RaldarenSpiRegisterController()){
            // The sub-device is created before any parameter setup because JesdParameters, Bind,
            // BindJesd204BParameters and CreateCaptureChannels all read its JESD204BSettings.
            jesd204BInterface = new Jesd204BSubDevice
            {
                SubDeviceName = "Jesd204BInterface",
            };
            // Registering it as a child puts it in this device's tree; the field is readonly, so
            // this one instance serves the chip's whole lifetime.
            AddChild(jesd204BInterface);
        }

        /// <summary>
        /// Gets the jesd204B interface.
        /// </summary>
        /// <value>
        /// The jesd204B interface.
        /// </value>
        public Jesd204BSubDevice Jesd204BInterface => jesd204BInterface;

        /// <summary>
        /// Refreshes the bindings that are valid for this chip
        /// </summary>
        public void RefreshBindings(){
            // Re-evaluates the internal bindings so derived virtual values such as Fs, Fout, NCO
            // frequencies and mode flags catch up with current register data.
            InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// Binds with another instance of this chip
        /// </summary>
        /// <param name="other">The other device</param>
        public void Bind(ChipBase other){
            try{
                // The other chip's bindings are paused while new ones are added, and the finally
                // block turns them back on even if a lookup or the reflective call throws.
                other.DisableBindings();

                IDeviceParameter otherParameter;

                // Grabbing forward bindings from the globalCaptureSettings
                foreach (var par in GlobalCaptureSettings.Concat(Jesd204BInterface.JESD204BSettings).Select(p => new { Parameter = p, p.UniqueId })){
                    if (other.Parameters.TryGetParameter(par.UniqueId, out otherParameter)){
                        // BindParameters is generic, so reflection closes it over the parameter's
                        // runtime DataType; because T equals DataType here, its type check passes
                        // and this chip's value drives the other's. Exceptions thrown inside
                        // arrive wrapped in TargetInvocationException.
                        GetType().GetMethod("BindParameters", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(par.Parameter.DataType).Invoke(this, new object[]{
                            par.Parameter,
                            otherParameter,
                            other
                        });
                    }
                }
            } finally{
                other.EnableBindings();
            }
        }

        /// <summary>
        /// Initializes the capture parameters.
        /// </summary>
        protected override void InitializeCaptureParameters(){
            // Order matters: later steps look up Fout, LaneLineRate, Fs and chip_i_only by id, so
            // the global parameters must exist first, and defaults are set before channels bind to
            // the global settings.
            CreateGlobalParameters();
            GlobalCaptureParameters();
            CreateAnalyzerParameters();
            BindStandardCaptureParameters();
            BindJesd204BParameters();
            BindAnalysisSettings();
            FPGAJESDLinkStatusParameter();
            // Channels are built only after the bindings exist, since each channel binds its own
            // capture settings to the global ones.
            var channels = CreateCaptureChannels();

            InitializeChannels(channels);
            var useStreaming = ChannelConfiguration["UseStreaming"];
            var updateMode = GlobalCaptureSettings["updatemode"];
            // Sample count drives both streaming and update mode. Above 2^20 (1,048,576) samples,
            // for example 2^21, capture streams and appends; at or below, for example the default
            // 65536, it refreshes without streaming. The second lambda is empty, so edits to the
            // two targets are never written back to sample count.
            InternalParameterBindings.CreateBinding(new[]{
                updateMode,
                useStreaming
            }, GlobalCaptureSettings["samplecount"], new ActionConverter((s, t) => {
                if (s.GetFirst<BigInteger>() > BigInteger.Pow(2, 20)){
                    t.SetData(useStreaming.UniqueId, true);
                    t.SetData(updateMode.UniqueId, (int)CaptureUpdateMode.Append);
                } else{
                    t.SetData(useStreaming.UniqueId, false);
                    t.SetData(updateMode.UniqueId, (int)CaptureUpdateMode.Refresh);
                }
            }, (t, s) => { }));

            // The demuxer and controller are created last, after the channels are initialized, and
            // the controller receives the demuxer built over this chip.
            var mux = new StandardMultiChannelDemuxer(this);
            var controller = new HadDataCaptureController(this, mux);

            InitializeCaptureController(controller);
        }

        /// <summary>
        /// Creates the global parameters.
        /// </summary>
        private void CreateGlobalParameters(){
            // First throws InvalidOperationException if chip_app_mode or chip_dec_ratio is
            // missing, so setup fails here rather than later inside a binding.
            chipAppMode = Parameters.OfType<IDeviceParameter<int>>().First(p => p.UniqueId == "chip_app_mode");

            chipDecimationRatio = Parameters.OfType<IDeviceParameter<int>>().First(p => p.UniqueId == "chip_dec_ratio");

            // Limits the full-bandwidth converter count to 1 or 2; the parameter added below
            // defaults to 2.
            var atm = new VirtualEnumerationValidator<int>(new[]{
                new EnumerationElement<int>("1 virtual converter", 1),
                new EnumerationElement<int>("2 virtual converters", 2),
            });

            // See "JESD_M_FullBW" register in datasheet
            InternalParameters.Add(new VirtualParameter<int>("M Converter (FullBandwidth)", "jtx_quick_cfg_M_FullBW", 2, atm, Widgets.DropDown));


            // Starts at 0 with no validator; it is also looked up by its prefixed id inside
            // SampleFreq_Validator.
            speedGrade = new VirtualParameter<int>("speedGrade", "speedGrade", 0);
            InternalParameters.Add(speedGrade);

            // Fs starts at zero, is validated against 300–1250 MHz, and is the target of the
            // clock-input binding below.
            fsParameter = new VirtualParameter<decimal>(
                "Fs", "Fs", decimal.Zero, new ActionValidator<decimal>(SampleFreq_Validator)
            );
            InternalParameters.Add(fsParameter);

            var fs_div2 = InternalParameters.Add(new VirtualParameter<decimal>(
                "Fs/2", // name
                "Fs/2", // uniqueID
                decimal.Zero)); // data

            var fs_div4 = InternalParameters.Add(
                new VirtualParameter<decimal>(
                    "Fs/4", // name
                    "Fs/4", // uniqueID
                    decimal.Zero)); // data

            var fs_div8 = InternalParameters.Add(
                new VirtualParameter<decimal>(
                    "Fs/8", // name
                    "Fs/8", // uniqueID
                    decimal.Zero)); // data

            // Each fraction is a one-way derived value: with Fs = 1,000,000,000, Fs/2, Fs/4 and
            // Fs/8 become 500, 250 and 125 MHz.
            this.InternalParameterBindings.CreateBinding(fs_div2, this.fsParameter, new ActionConverter(
                (source, target) => { target.SetFirst(source.GetFirst<decimal>() / 2.0M); }));

            this.InternalParameterBindings.CreateBinding(fs_div4, this.fsParameter, new ActionConverter(
                (source, target) => { target.SetFirst(source.GetFirst<decimal>() / 4.0M); }));

            this.InternalParameterBindings.CreateBinding(fs_div8, this.fsParameter, new ActionConverter(
                (source, target) => { target.SetFirst(source.GetFirst<decimal>() / 8.0M); }));


            // Looked up by display name rather than id; First throws if no parameter has that
            // name, and the as-cast yields null if the match is not an int parameter.
            var clkDiv = Parameters.First(p => p.Name == "Clock divider") as IDeviceParameter<int>;
            var clk =
                InternalParameters.Add(new VirtualParameter<decimal>(
                    "Clock Input", // name
                    "ClockInput", // uniqueID
                    1000000000, // 1 GHz default for JESD
                    new ActionValidator<decimal>(Clkin_Validator))
                );

            // Fs = ClockInput / divisor, where divider register 0 gives 1, 1 gives 2, 3 gives 4
            // and any other value gives 8. For example, the 1 GHz default clock with divider 1
            // yields Fs = 500 MHz.
            InternalParameterBindings.CreateBinding(fsParameter, new IDeviceParameter[]{
                    clk,
                    clkDiv
                }, new ActionConverter((source, target) => {
                int divisor = (clkDiv.Data == 0) ? 1 : (clkDiv.Data == 1) ? 2 : (clkDiv.Data == 3) ? 4 : 8;
                target.SetFirst(clk.Data / divisor);
            })
            );

            var VirtFout = new VirtualParameter<decimal>(
                "Fout", // name
                "Fout", // uniqueID
                decimal.Zero);
            InternalParameters.Add(VirtFout);

            InternalParameterBindings.CreateBinding(
                VirtFout,
                new IDeviceParameter[]{
                    fsParameter,
                    chipDecimationRatio
                },
                new ActionConverter((source, target) => {
                // Fout = Fs / 2^ratio: Fs of 1 GHz with ratio 0 gives 1 GHz, and with ratio 2
                // gives 250 MHz. Math.Pow returns a double, which is cast back to decimal.
                decimal decimationFactor = (decimal)Math.Pow(2, chipDecimationRatio.Data);

                target.SetFirst(fsParameter.Data / decimationFactor);
            })
            );


            // LaneLineRate accepts 3.125 to 12.5 Gbps in steps of 1; it feeds the JESD204B
            // lanelinerate setting.
            var rangeLaneLineRate = new VirtualRangeValidator<decimal>(3125000000, 12500000000, 1);
            InternalParameters.Add(new VirtualParameter<decimal>("LaneLineRate", "LaneLineRate", decimal.Zero,
                rangeLaneLineRate));


            InternalParameters.Add(new VirtualParameter<decimal>("RefClock", "RefClock", decimal.Zero));
            var ParameterPLLLock = InternalParameters.Add(
                new VirtualParameter<bool>("PLL Locked", "PLL Locked", false));
            // Searches every register map for the register at address 0x56F; First throws if none
            // contains it.
            RegisterDeviceParameter regPLLLOcked =
                new RegisterDeviceParameter(MemoryMap.RegisterMaps.SelectMany(rm => rm.Registers).First(r => r.Address == 0x56F));

            InternalParameterBindings.CreateBinding(
                ParameterPLLLock,
                regPLLLOcked,
                new ActionConverter((source, target) => {
                // PLL Locked is true only when the whole register value equals exactly 0x80; any
                // other combination of bits gives false.
                target.SetFirst(source.GetFirst<BigInteger>() == 0x80);
            })
            );


            //Full Scale
            var enumFullScale = new VirtualEnumerationValidator<bool>(new[]{
                new EnumerationElement<bool>("On", true),
                new EnumerationElement<bool>("Off", false),
            });
            var v_FullBandwidthMode = InternalParameters.Add(new VirtualParameter<bool>("FullBandwidthMode (readonly)",
                "FullBandwidthMode", false, enumFullScale, Widgets.DropDown));
            InternalParameterBindings.CreateBinding(
                v_FullBandwidthMode,
                chipAppMode,
                new ActionConverter((source, target) => {
                // Full-bandwidth mode reads true only when chip app mode is 0, and this binding is
                // what sets it.
                var value = source.GetFirst<int>() == 0;
                target.SetFirst(value);
            })
            );

            //
            // BW/DDC
            //
            InternalParameters.Add(new VirtualParameter<decimal>("BandwidthPerDDC", "BandwidthPerDDC", decimal.Zero));

            var chipIOnly = Parameters.First(p => p.UniqueId == "chip_i_only") as IDeviceParameter<int>;
            var c2EnableIds = new string[]{
                "ddc_0_c2r_en", "ddc_1_c2r_en", "ddc_2_c2r_en", "ddc_3_c2r_en",
            };
            // Sorting by lowercased id puts ddc_0 to ddc_3 in index order, so index i of
            // c2Selectors is DDC i's complex-to-real enable, which the Take below relies on.
            var c2Selectors = Parameters.Where(p => c2EnableIds.Contains(p.UniqueId, StringComparer.OrdinalIgnoreCase))
                .OfType<IDeviceParameter<int>>()
                .OrderBy(p => p.UniqueId.ToLower())
                .ToArray();

            InternalParameterBindings.CreateBinding(chipIOnly, c2Selectors.Concat(new IDeviceParameter[]{
                chipAppMode
            }).ToArray(), new ActionConverter((source, target) => {
                // App mode maps to an active DDC count: 0 gives 0, 1 gives 1, 2 gives 2 and any
                // other value gives 4. With mode 2 and both ddc_0 and ddc_1 c2r_en at 1,
                // chip_i_only becomes 1; if either is 0, it becomes 0. With mode 0, chip_i_only is
                // left unchanged.
                int ddcsEnabled = (chipAppMode.Data == 0) ? 0 : (chipAppMode.Data == 1) ? 1 : (chipAppMode.Data == 2) ? 2 : 4;
                var enabled = c2Selectors.Take(ddcsEnabled);
                var allEnabled = (ddcsEnabled > 0) && enabled.Take(ddcsEnabled).All(s => s.Data == 1);
                if (ddcsEnabled > 0){
                    chipIOnly.Data = allEnabled ? 1 : 0;
                }
            }));
            // Per-DDC bandwidth values start at zero, and no binding in this class sets them.
            InternalParameters.Add(new VirtualParameter<decimal>("ddc_0_bandwidth", "ddc_0_bandwidth", decimal.Zero));
            InternalParameters.Add(new VirtualParameter<decimal>("ddc_1_bandwidth", "ddc_1_bandwidth", decimal.Zero));
            InternalParameters.Add(new VirtualParameter<decimal>("ddc_2_bandwidth", "ddc_2_bandwidth", decimal.Zero));
            InternalParameters.Add(new VirtualParameter<decimal>("ddc_3_bandwidth", "ddc_3_bandwidth", decimal.Zero));

            //
            // Frequency conversion
            //
            int channelCount = 0x04;
            // Tuning words are scaled by 4096 (2^12): frequency = word × Fs / 4096.
            decimal ftwScale = 1 << 12;
            for (int i = 0; i < channelCount; i++){
                var ddcFreq =
                    new VirtualParameter<decimal>(string.Format("DDC {0} NCO Frequency", i),
                        string.Format("ddc_{0}_nco_freq", i), decimal.Zero);
                InternalParameters.Add(ddcFreq);

                IDeviceParameter ddc_phase_inc;
                MemoryMap.Parameters.TryGetParameter(string.Format("ddc_{0}_phase_inc", i), out ddc_phase_inc);

                // If the memory map has no phase-increment register for a DDC, its NCO frequency
                // stays an unbound zero-valued parameter.
                if (ddc_phase_inc != null){
                    InternalParameterBindings.CreateBinding(ddcFreq, new[]{
                        ddc_phase_inc,
                        fsParameter,
                    }, new ActionConverter((provider, consumer) => {
                        var fs = fsParameter.Data;
                        // Forward direction: a word of 1024 with Fs of 1 GHz gives 250 MHz.
                        var result = (decimal)provider.GetFirst<BigInteger>() * fs / ftwScale;
                        consumer.SetFirst(result);
                    }, (provider, consumer) => {
                        // Reverse direction: a frequency written to the NCO parameter is reduced
                        // modulo Fs, scaled to a word and rounded half away from zero. For
                        // example, 1.1 GHz at Fs of 1 GHz becomes 0.1 GHz, then 409.6, then 410.
                        // When Fs is not positive, the word written is 0, and a negative frequency
                        // gives a negative word because decimal % keeps the dividend's sign.
                        var ftw = default(decimal);
                        var fs = fsParameter.Data;
                        var freq = provider.GetFirst<decimal>();

                        if (fs > 0){
                            ftw = Math.Round((freq % fs) / fs * ftwScale, MidpointRounding.AwayFromZero);
                        }

                        consumer.SetFirst((BigInteger)ftw);
                    })
                    );
                }
            }


            // Builds one flag per DDC 0–3 from app mode: DDC 0's flag is true for mode > 0, DDC
            // 1's for mode ≥ 2, and DDC 2's and DDC 3's for mode ≥ 3.
            for (int i = 0; i <= 0x03; i++){
                string virtParamName = string.Format("ChipOperatingModeDDC{0}powerdown", i);

                VirtualParameter<bool> parameter =
                    InternalParameters.Add(new VirtualParameter<bool>(virtParamName, virtParamName, false));
                var conv = (i == 0) ? new ActionConverter((source, target) => {
                    target.SetFirst(source.GetFirst<int>() > 0);
                }) : (i == 1) ? new ActionConverter((source, target) => {
                    target.SetFirst(source.GetFirst<int>() >= 2);
                }) : new ActionConverter((source, target) => {
                    target.SetFirst(source.GetFirst<int>() >= 3);
                });
                InternalParameterBindings.CreateBinding(parameter, chipAppMode, conv);

                // Each flag becomes a root of the enable hierarchy, and the matching c2r_en
                // register is nested under it when the memory map has one.
                var p1 = EnableHierarchy.AddEnable(null, parameter, false);
                if (MemoryMap.Parameters.TryGetParameter(string.Format("ddc_{0}_c2r_en", i), out var p2)){
                    EnableHierarchy.AddEnable(p1, p2, false);
                }
            }
        }


        /// <summary>
        /// Sets the global capture attributes.
        /// </summary>
        private void GlobalCaptureParameters(){
            // Defaults are 65536 samples of 2 bytes at 16-bit resolution, two's complement,
            // refresh update mode and dBFS display; samplecount and encoding are later bound to
            // virtual parameters.
            GlobalCaptureSettings.SetDefaultValue("samplecount", 65536);
            GlobalCaptureSettings.SetDefaultValue("bytespersample", 2);
            GlobalCaptureSettings.SetDefaultValue("resolution", 16);
            GlobalCaptureSettings.SetDefaultValue("updatemode", CaptureUpdateMode.Refresh);
            GlobalCaptureSettings.SetDefaultValue("displayunits", Units.dBFS);
            GlobalCaptureSettings.SetDefaultValue("displayscale", 0.1);
            GlobalCaptureSettings.SetDefaultValue("encoding", BinaryNumberFormat.TwosComplement);
            GlobalCaptureSettings.SetDefaultValue("bitoffset", 0);

            // Channels use their own capture settings, bound to the globals in
            // CreateCaptureChannels, instead of the global ones directly; the AutoSequence,
            // Interleaved and UseParallelCapture flags are switched on.
            ChannelConfiguration.UseGlobalCaptureParameters = false;
            ChannelConfiguration.AutoSequence = true;
            ChannelConfiguration.Interleaved = true;
            ChannelConfiguration.UseParallelCapture = true;
        }

        /// <summary>
        /// Creates the capture channels.
        /// </summary>
        /// <returns></returns>
        private Jesd204BDeviceDataSource[] CreateCaptureChannels(){
            // All four channels share one metadata object and one JESD204B settings collection.
            // ConvertProcessAnalysisLogic indexes its four-entry arrays by SourceId, so source ids
            // must stay within 0–3.
            var metaInformation = new DataMetaInformation();
            var channels = new[]{
                new Jesd204BDeviceDataSource(this, metaInformation, 0, Jesd204BInterface.JESD204BSettings,
                    "Channel A"),
                new Jesd204BDeviceDataSource(this, metaInformation, 1, Jesd204BInterface.JESD204BSettings,
                    "Channel B"),
                new Jesd204BDeviceDataSource(this, metaInformation, 2, Jesd204BInterface.JESD204BSettings,
                    "Channel C"),
                new Jesd204BDeviceDataSource(this, metaInformation, 3, Jesd204BInterface.JESD204BSettings,
                    "Channel D"),
            };
            // One converter instance serves all four channels; it leaves samples unchanged and
            // only fills in metadata.
            var convertLogic = new SampleConverter(ConvertProcessAnalysisLogic);
            foreach (var channel in channels){
                channel.AddConversionStep(convertLogic, "Adds parameters needed for DDC analysis to meta-data information");

                // Bind the global capture settings to each JESD channel in preparation for capture
                var copiedParameters = GlobalCaptureSettings.Where(p => !p.UniqueId.Contains("iscomplex") && 
                                                                        !p.UniqueId.Contains("isenabled"));
                foreach (var par in copiedParameters){
                    channel.CaptureSettings.BindToGlobal(this, InternalParameterBindings, par.UniqueId.Replace(p, string.Empty));
                }
            }

            return channels;
        }

        /// <summary>
        /// Creates the analyzer parameters.
        /// </summary>
        private void CreateAnalyzerParameters(){
            // Get all powers of 2 up to 2^33
            long captureMax = (long)Math.Pow(2, 33);
            var validSampleCounts = new List<EnumerationElement<BigInteger>>();
            // Doubling from 2 up to and including 2^33 gives 33 choices (2, 4, … 8,589,934,592);
            // long keeps values above 2^31 from overflowing.
            for (long x = 2; x <= captureMax; x *= 2){
                validSampleCounts.Add(new EnumerationElement<BigInteger>(x.ToString(), x));
            }

            var samplecountValidator = new VirtualEnumerationValidator<BigInteger>(validSampleCounts);
            InternalParameters.Add(new VirtualParameter<BigInteger>("Sample Count", "SampleCount", 65536, samplecountValidator, Widgets.DropDown));
            // Copies the chosen virtual SampleCount into the global samplecount, which in turn
            // drives streaming and update mode.
            InternalParameterBindings.CreateBinding(GlobalCaptureSettings["samplecount"],
                Parameters[p + "SampleCount"],
                new ActionConverter((provider, consumer) =>
                    consumer.SetFirst(provider.GetData<BigInteger>(p + "SampleCount"))
                )
            );

            // Encoding information
            var encodingMethod = new VirtualEnumerationValidator<int>(new[]{
                new EnumerationElement<int>("Two's Complement", 2),
                new EnumerationElement<int>("Offset Binary", 6),
            });

            // Only the two listed codes, 2 and 6, are accepted; the default is 2.
            InternalParameters.Add(new VirtualParameter<int>("Encoding", "captureEncoding", 2, encodingMethod, Widgets.DropDown));
            // The chosen code is written into the global encoding setting, which is addressed by
            // its prefixed id.
            InternalParameterBindings.CreateBinding(GlobalCaptureSettings["encoding"],
                Parameters["virtual-parameter-captureEncoding"],
                new ActionConverter((provider, consumer) => {
                    var captureEncoding = provider.GetData<int>("virtual-parameter-captureEncoding");
                    consumer.SetData("virtual-parameter-encoding", captureEncoding);
                })
            );

            InternalParameters.Add(new VirtualParameter<bool>("External Trigger", "ExternalTrigger", false, Widgets.RadioButton));

            var refClkSourceEnumValidator = new VirtualEnumerationValidator<int>(new[]{
                new EnumerationElement<int>("From Evaluation Board (J804)", 0),
                new EnumerationElement<int>("From ADS7-V2 (J3)", 2),
            });
            // Defaults to 0, the first listed source; Memory Select below defaults to 1.
            InternalParameters.Add(new VirtualParameter<int>("REFCLK Source", "REFCLKSource", 0, refClkSourceEnumValidator, Widgets.DropDown));

            var memorySelectEnumValidator = new VirtualEnumerationValidator<int>(new[]{
                new EnumerationElement<int>("BRAM", 0),
                new EnumerationElement<int>("SDRAM", 1),
            });
            InternalParameters.Add(new VirtualParameter<int>("Memory Select", "MemorySelect", 1, memorySelectEnumValidator, Widgets.DropDown));
        }

        /// <summary>
        /// Binds the standard capture parameters.
        /// </summary>
        private void BindStandardCaptureParameters(){
            IDeviceParameter parameter;
            // The samplefreq binding is added only if the global settings contain that id; the
            // capture sample rate then follows Fout, the decimated rate, not Fs.
            if (GlobalCaptureSettings.TryGetParameter("samplefreq", out parameter)){
                InternalParameterBindings.CreateBinding(parameter,
                    Parameters[p + "Fout"],
                    new DecimalToDecimalConverter());
            }

            IDeviceParameter parameterOfInterest;

            // iscomplex is true only when chip app mode is non-zero and chip_i_only is 0; for
            // example, mode 2 with chip_i_only 1 yields false.
            if (GlobalCaptureSettings.TryGetParameter("iscomplex", out parameterOfInterest)){
                InternalParameterBindings.CreateBinding(parameterOfInterest,
                    new IDeviceParameter[]{
                        Parameters["chip_i_only"],
                        chipAppMode
                    },
                    new ActionConverter((provider, consumer) => {
                        var chip_i_only = provider.GetData<int>("chip_i_only");
                        var dualIsComplex = chipAppMode.Data != 0 && chip_i_only == 0;
                        consumer.SetFirst(dualIsComplex);
                    }));
            }
        }

        /// <summary>
        /// Binds the jesd204 b parameters.
        /// </summary>
        private void BindJesd204BParameters(){
            var jesdSettings = Jesd204BInterface.JESD204BSettings;
            // Register values flow one way into the JESD204B settings. Int registers are cast to
            // byte, which in the default unchecked context keeps only the low 8 bits.
            this.CreateForwardBinding<byte, int>(jesdSettings["m"], Parameters["jtx_m_cfg"], val => (byte)val);
            this.CreateForwardBinding<byte, int>(jesdSettings["l"], Parameters["jtx_l_cfg"], val => (byte)val);
            this.CreateForwardBinding<byte, byte>(jesdSettings["f"], Parameters["jtx_f_cfg"], val => val);
            this.CreateForwardBinding<byte, int>(jesdSettings["np"], Parameters["jtx_np_cfg"], val => (byte)val);
            // scr, and hd below, become true only when their register reads exactly 1.
            this.CreateForwardBinding<bool, int>(jesdSettings["scr"], Parameters["jtx_scr_cfg"], val => val == 1);
            this.CreateForwardBinding<byte, int>(jesdSettings["k"], Parameters["jtx_k_cfg"], val => (byte)val);
            // The lane line rate is copied unchanged, with no conversion.
            this.CreateForwardBinding<decimal>(jesdSettings["lanelinerate"], Parameters[p + "LaneLineRate"]);
            this.CreateForwardBinding<byte, byte>(jesdSettings["s"], Parameters["jtx_s_cfg"], val => val);
            this.CreateForwardBinding<bool, int>(jesdSettings["hd"], Parameters["jtx_hd_cfg"], val => val == 1);
            this.CreateForwardBinding<byte, int>(jesdSettings["n"], Parameters["jtx_n_cfg"], val => (byte)val);
        }

        /// <summary>
        /// Adds six link-status flags, all false by default; nothing in this class binds them to
        /// registers.
        /// </summary>
        private void FPGAJESDLinkStatusParameter(){
            InternalParameters.Add(new VirtualParameter<bool>("JESD CLK", "jesdClk", false));
            InternalParameters.Add(new VirtualParameter<bool>("JESD REC CLK", "jesdRecClk", false));
            InternalParameters.Add(new VirtualParameter<bool>("JESD RESET", "jesdReset", false));
            InternalParameters.Add(new VirtualParameter<bool>("JESD CGS", "jesdCgs", false));
            InternalParameters.Add(new VirtualParameter<bool>("JESD ILAS", "jesdIlas", false));
            InternalParameters.Add(new VirtualParameter<bool>("FIFO Read READY", "fifoReadReady", false));
        }

        private void BindAnalysisSettings(){
            var s = Children.OfType<IAnalysisNode>().First().Children.OfType<IAnalysisSettingsSubDevice>()
                .First().Parameters.GroupBy(p => p.Name);
        }

        /// <summary>
        /// Sample frequency validator
        /// </summary>
        /// <param name="SampleFreq">Sample frequency</param>
        /// <returns>Is sample frequency valid?</returns>
        private ValidationResult SampleFreq_Validator(decimal SampleFreq){
            var SpeedGrade = (int)Parameters[p + "speedGrade"].Data;
            decimal MaxADCFreq = 1250;
            // Accepts 300,000,000 to 1,250,000,000 Hz inclusive; for example, 1.3 GHz or 250 MHz
            // returns an error result.
            if (SampleFreq > MaxADCFreq * 1000000 || SampleFreq < 300000000){
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                    "Value must be between " + 300 + " MHz to " + 1250 + " MHz.");
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Clock input validator
        /// </summary>
        /// <param name="Clkin">Clock input frequency</param>
        /// <returns>Is clock input frequency valid?</returns>
        private ValidationResult Clkin_Validator(decimal Clkin){
            // Accepts 300 MHz to 4 GHz inclusive, so the 1 GHz ClockInput default passes.
            if (Clkin > 4000M * 1000000 || Clkin < 300000000){
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                    "Value must be between " + 300 + " MHz to " + "4 GHz.");
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Creates a binding between the target and the source parameter.
        /// Conversion is between two generic types.
        /// </summary>
        /// <typeparam name="TT">Target type</typeparam>
        /// <typeparam name="ST">Source type</typeparam>
        /// <param name="target">Target parameter</param>
        /// <param name="source">Source parameter</param>
        /// <param name="action">Converter action</param>
        private void CreateForwardBinding<TT, ST>(IDeviceParameter target, IDeviceParameter source, Func<ST, TT> action)
            where TT : IEquatable<TT>
            where ST : IEquatable<ST>{
            // The source's first value is read as ST, passed through action and written as the
            // target's first value; only one lambda is given, so no reverse conversion is defined.
            InternalParameterBindings.CreateBinding(target, source, new ActionConverter((src, tgt) => {
                tgt.SetFirst(action(src.GetFirst<ST>()));
            }));
        }

        /// <summary>
        /// Creates a forward binding (id -> id) for types that are the same.
        /// </summary>
        /// <typeparam name="T">The data type being bound as hacky at it is</typeparam>
        /// <param name="target">The target parameter</param>
        /// <param name="source">The source parameter</param>
        private void CreateForwardBinding<T>(IDeviceParameter target, IDeviceParameter source)
            where T : IEquatable<T>{
            // Same-type variant: the source's first value is copied to the target without
            // conversion.
            InternalParameterBindings.CreateBinding(target, source,
                new ActionConverter((src, tgt) => { tgt.SetFirst(src.GetFirst<T>()); }));
        }

        /// <summary>
        /// Binds the parameters.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parameterThis">The parameter this.</param>
        /// <param name="parameterOther">The parameter other.</param>
        /// <param name="other">The other.</param>
        /// <exception cref="System.InvalidOperationException">$Parameter id={parameterThis.UniqueId} is not supported use BindParameters</exception>
        private void BindParameters<T>(IDeviceParameter parameterThis, IDeviceParameter parameterOther, IDevice other)
            where T : IEquatable<T>{
            // Creates a binding that copies this chip's parameter value into the other chip's
            // parameter, passing both devices to CreateBinding. If the runtime type differs from
            // T, an InvalidOperationException is thrown instead.
            if (parameterThis.DataType == typeof(T)){
                InternalParameterBindings.CreateBinding(parameterOther, parameterThis, new ActionConverter((provider, consumer) => {
                    consumer.SetFirst(provider.GetFirst<T>());
                }), other, this);
                return;
            }

            string message = "Parameter id={0} is not supported use BindParameters".FormatCurrent(parameterThis.UniqueId);
            throw new InvalidOperationException(message);
        }

        /// <summary>
        /// Applies updates to the meta data information required for analysis.
        /// </summary>
        /// <param name="convertFrom">The data that is being passed into this converter stage</param>
        /// <param name="convertFromInfo">The metadata information for the incoming data set.</param>
        /// <param name="convertToInfo">The meta data output template that we will output a converter to tell the analysis that needs to knkow the required analysis Fs and convertion type</param>
        /// <returns>Data passes through this unaltered.</returns>
        private IEnumerable<double> ConvertProcessAnalysisLogic(IEnumerable<double> convertFrom,
            IDataMetaInformation convertFromInfo,
            IDataMetaInformation convertToInfo){
            // Both lookups run on every conversion, so the metadata reflects parameter values at
            // the moment each data set passes through. Each array holds four entries indexed by
            // DDC number, and a parameter that is not found leaves null.
            var ncoParameterList = Enumerable.Range(0, 4).Select(x => Parameters.OfType<IDeviceParameter<decimal>>()
                .FirstOrDefault(par => par.UniqueId.Equals($"{p}ddc_{x}_nco_freq"))).ToArray();

            var isEnabledList = Enumerable
                .Range(0, 0x04).Select(x => Parameters.OfType<IDeviceParameter<int>>()
                    .FirstOrDefault(p => p.UniqueId.Equals($"ddc_{x}_c2r_en"))).ToArray();

            // SourceId of the output metadata selects which DDC's NCO frequency and c2r enable
            // apply, so it must lie within 0–3.
            var metaInfo = convertToInfo as DataMetaInformation;

            // Set additional DDC bandwidth calculation properties
            metaInfo["NcoFrequency"] = ncoParameterList[metaInfo.SourceId].Data;
            metaInfo["AdcSampleFrequency"] = Parameters[p + "Fs"].Data;
            metaInfo["ChipDecimationRatio"] = chipDecimationRatio.Data;
            metaInfo["IsComplexToRealConversionEnabled"] = isEnabledList[metaInfo.SourceId].Data != 0 ? true : false;

            // This is the enable bit for chip operating mode... not bw/DDC enable!
            metaInfo["IsDDCOn"] = chipAppMode.Data != 0;

            // Pass through the input data
            return convertFrom;
        }

        /// <summary>
        /// Returns null when no prefixed NCO frequency parameter exists for the given id.
        /// </summary>
        private IDeviceParameter<decimal> FindFrequencyParameterForSource(int sourceId){
            return Parameters.OfType<IDeviceParameter<decimal>>()
                .FirstOrDefault(par => par.UniqueId.Equals($"{p}ddc_{sourceId}_nco_freq"));
        }

        /// <summary>
        /// Returns null when no c2r_en parameter exists for the given id.
        /// </summary>
        private IDeviceParameter<int> FindComplex2RealParameterForSource(int sourceId){
            return Parameters.OfType<IDeviceParameter<int>>()
                .FirstOrDefault(p => p.UniqueId.Equals($"ddc_{sourceId}_c2r_en"));
        }


        /// <summary>
        /// Action handler for the application of the capture sample count.
        /// </summary>
        /// <param name="provider">Provides data about the source parameters</param>
        /// <param name="consumer">Provides action to set the target parameter</param>
        private void Evaluate_ChipSampleCount(
            IDeviceParameterDataProvider provider,
            IDeviceParameterDataConsumer consumer){
            // Reads the virtual SampleCount by its prefixed id and writes it as the target's first
            // value, the same rule as the converter inlined in CreateAnalyzerParameters.
            consumer.SetFirst(provider.GetData<BigInteger>(p + "SampleCount"));
        }

        /// <summary>
        /// Action handler for conversion to streaming parameter.
        /// </summary>
        /// <param name="provider">Provides data about the source parameters</param>
        /// <param name="consumer">Provides action to set the target parameter</param>
        private void Evaluate_ChipStreaming(
            IDeviceParameterDataProvider provider,
            IDeviceParameterDataConsumer consumer){
            // Sets the target to true only when chip app mode is non-zero and the first source
            // value is 0, matching the iscomplex rule in BindStandardCaptureParameters.
            var chip_i_only = provider.GetFirst<int>();
            var dualIsComplex = chipAppMode.Data != 0 && chip_i_only == 0;
            consumer.SetFirst(dualIsComplex);
        }
    }
}

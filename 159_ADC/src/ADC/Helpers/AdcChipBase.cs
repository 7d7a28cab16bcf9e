/*
 * Builds the parameter model for a capture chip that adds a JESD sub-device as a child. It layers
 * virtual parameters over register-backed ones and links them with bindings: some run one way,
 * from register values to derived values, and some convert in both directions.
 * InitializeCaptureParameters drives the setup. It first runs InitializeControlParameters, which
 * resolves the chip_app_mode, chip_i_only and chip_dec_ratio register parameters and then calls
 * the Create helpers. Only after that does it read the resulting Fout value to seed the global
 * capture defaults. The helpers share the fields set along the way, so the order of the calls
 * matters: the Fs parameter must exist before the NCO and Fout bindings are built.
 */
using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace ADC.Helpers
{
    /// <summary>
    /// Capture chip whose parameter collection gains one virtual parameter per derived or
    /// user-facing setting. Each is tied by a binding to the register fields it reads or writes.
    /// </summary>
    public class AdcChipBase : StandardCaptureChipEx
    {
        /// <summary>
        /// Created in the constructor and added as a child, so it exists before any initialization
        /// override runs.
        /// </summary>
        private readonly Jesd204BSubDevice jesd204BInterface;

        /// <summary>
        /// Register parameters resolved by name in InitializeControlParameters; they stay null
        /// until InitializeCaptureParameters has run.
        /// </summary>
        private IDeviceParameter<int> chipDecimationRatio;
        private IDeviceParameter<decimal> fsParameter;
        protected IDeviceParameter<int> chipAppMode;
        private IDeviceParameter<int> chipIOnly;
        /// <summary>
        /// Backing parameters for the two validation properties, assigned in CreateJesdParameters.
        /// </summary>
        private IDeviceParameter<string> ddcValidationResult;
        private IDeviceParameter<string> jesdValidationResult;

        /// <summary>
        /// Created in InitializeControlParameters; fpgaName is the source of the binding that sets
        /// the lane-rate limits.
        /// </summary>
        protected VirtualParameter<int> speedGrade;
        protected VirtualParameter<string> fpgaName;

        #region Constructors

        /// <summary>
        /// Hands a new register controller to the base constructor, then names the JESD sub-device
        /// and registers it as a child.
        /// </summary>
        public AdcChipBase(IAnalyzerFactory factory)
            : base(factory, new RaldarenSpiRegisterController())
        {
            this.jesd204BInterface = new Jesd204BSubDevice()
            {
                SubDeviceName = "Jesd204BInterface"
            };

            this.AddChild(this.Jesd204BInterface);
        }

        #endregion constructors

        #region Properties

        /// <summary>
        /// This is the sub-device's own collection, separate from this chip's Parameters.
        /// </summary>
        public IDeviceParameterCollection JesdParameters => Jesd204BInterface.Parameters;

        /// <summary>
        /// Reads and writes the Data of the DDC_Validation_Result virtual parameter, so it can be
        /// used only after InitializeCaptureParameters has assigned the field.
        /// </summary>
        public string DdcValidationResult
        {
            get
            {
                return ddcValidationResult.Data;
            }

            set
            {
                ddcValidationResult.Data = value;
            }
        }

        /// <summary>
        /// Same pattern as DdcValidationResult, backed by the Jesd_Validation_Result parameter.
        /// </summary>
        public string JesdValidationResult
        {
            get
            {
                return jesdValidationResult.Data;
            }

            set
            {
                jesdValidationResult.Data = value;
            }
        }

        protected Jesd204BSubDevice Jesd204BInterface
        {
            get
            {
                return this.jesd204BInterface;
            }
        }
        #endregion

        /// <summary>
        /// Control parameters come first because the samplefreq default below reads the Fout
        /// parameter, which only CreateJesdParameters creates.
        /// </summary>
        protected override void InitializeCaptureParameters()
        {
            InitializeControlParameters();

            // Fout's value at this moment becomes the default sample frequency. For example, Fs
            // 3,000,000,000 with a decimation ratio of 4 gives 750,000,000.
            this.GlobalCaptureSettings.SetDefaultValue("samplefreq", ((IDeviceParameter<decimal>)this.Parameters[$"{StandardCaptureChipEx.VirtualParameterPrefix}Fout"]).Data);
            this.GlobalCaptureSettings.SetDefaultValue("samplecount", ChipProperties.Cap_SampleCount);
            this.GlobalCaptureSettings.SetDefaultValue("bytespersample", ChipProperties.Cap_BytesPerSample);
            this.GlobalCaptureSettings.SetDefaultValue("resolution", ChipProperties.Cap_Resolution);
            this.GlobalCaptureSettings.SetDefaultValue("updatemode", ChipProperties.Cap_UpdateMode);
            this.GlobalCaptureSettings.SetDefaultValue("displayunits", ChipProperties.Cap_Units);
            this.GlobalCaptureSettings.SetDefaultValue("displayscale", ChipProperties.Cap_DisplayScale);
            this.GlobalCaptureSettings.SetDefaultValue("encoding", ChipProperties.Cap_Encoding);
            this.GlobalCaptureSettings.SetDefaultValue("resolution", ChipProperties.Cap_Resolution);
            // This is the only default here that is a literal rather than a ChipProperties value.
            this.GlobalCaptureSettings.SetDefaultValue("bitoffset", 0);

            // The channel layout flags are copied from ChipProperties in the same way as the
            // global defaults.
            this.ChannelConfiguration.UseGlobalCaptureParameters = ChipProperties.Cap_UseGlobalCaptureParameters;
            this.ChannelConfiguration.AutoSequence = ChipProperties.Cap_AutoSequence;
            this.ChannelConfiguration.Interleaved = ChipProperties.Cap_Interleaved;
            this.ChannelConfiguration.UseParallelCapture = ChipProperties.Cap_UseParallelCapture;
        }

        /// <summary>
        /// Register parameters are looked up before the Create helpers run, because their bindings
        /// and closures read these fields.
        /// </summary>
        private void InitializeControlParameters()
        {
            // The empty default FPGA name matches neither prefix tested in the lane-rate binding.
            fpgaName = this.CreateVirtualParameter<string>(nameof(fpgaName), nameof(fpgaName), "");
            speedGrade = this.CreateVirtualParameter<int>(nameof(speedGrade), nameof(speedGrade), ChipProperties.DefaultSpeedGrade);


            // These are direct casts, so a parameter with a different element type throws
            // InvalidCastException here rather than leaving a null field.
            chipAppMode = (IDeviceParameter<int>)this.Parameters["chip_app_mode"];
            chipIOnly = (IDeviceParameter<int>)this.Parameters["chip_i_only"];
            chipDecimationRatio = (IDeviceParameter<int>)this.Parameters["chip_dec_ratio"];

            // CreateGlobalParameters must run before the NCO and JESD helpers, since it assigns
            // fsParameter, which their converters read.
            this.CreateDDCParameters();
            this.CreateGlobalParameters();
            this.CreateNcoFrequencyParameters();
            this.CreatePowerdowns();
            this.CreateJesdParameters();
            this.CreateWizardParameters();
            this.createJESDLinkStatusParameter();

            // Fixed virtual values with no binding in this class.
            this.CreateVirtualParameter<decimal>("min", "min", 100);
            this.CreateVirtualParameter<decimal>("max", "max", 900);
            this.CreateVirtualParameter<decimal>("minWarn", "minWarn", 800);
            this.CreateVirtualParameter<decimal>("maxWarn", "maxWarn", 900);

            // The arguments follow the same order as LaneLineRate: default 500, minimum 0, maximum
            // 1000, step 100.
            this.CreateVirtualParameterRange<decimal>("selector", "selector", 500, 0, 1000, 100);

            // Refreshed once, after every binding above has been registered.
            this.InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// For each DDC, creates a radio-button selector that indexes a decimation table row, and
        /// keeps it in step with three register fields.
        /// </summary>
        private void CreateDDCParameters()
        {
            for (int i = 0; i < ChipProperties.TotalDDCs; i++)
            {
                // Both the table and the validator are chosen per DDC index, so each DDC can offer
                // a different set of rows.
                var table = DecimationTableValidatorProvider.GetTable(i);
                var validator = DecimationTableValidatorProvider.GetValidator(i);
                var name = $"decimation_select_ddc{i}";
                var decimationSelect = this.CreateVirtualParameter<int>(name, name, 0, validator, Widgets.RadioButton);
                var c2r = this.Parameters[$"ddc_{i}_c2r_en"] as IDeviceParameter<int>;
                var dec_sel1 = this.Parameters[$"ddc_{i}_dec_sel"] as IDeviceParameter<int>;
                var dec_sel2 = this.Parameters[$"ddc_{i}_dec_sel2"] as IDeviceParameter<int>;

                // The first converter writes the selected row's fields into the registers. The
                // second searches the table for a row matching the registers and writes its index
                // back to the selector.
                this.InternalParameterBindings.CreateBinding(new[] { dec_sel1, dec_sel2, c2r }, decimationSelect,
                    new ActionConverter(
                    (source, target) =>
                    {
                        // Get the selected filter decimation ratio
                        var settings = table.FirstOrDefault(r
                            => r.Index == decimationSelect.Data);

                        // A selector index that isn't in the table leaves the registers untouched,
                        // because a missed lookup yields a row whose Name is null.
                        if (settings.Name != null)
                        {
                            // Update control parameters
                            dec_sel1.Data = settings.DecimationSelection1;
                            // ComplexToReal is written as 1 or 0.
                            dec_sel2.Data = settings.DecimationSelection2;
                            c2r.Data = settings.ComplexToReal ? 1 : 0;
                        }
                    },
                    (source, target) =>
                    {
                        // Find the filter that matches the register selection for the current mode
                        // Prioritize single-stage decimation, then the additional (second) stage
                        var settings = table.Where(x =>
                            x.DecimationSelection1 < 7
                            && x.DecimationSelection1 == dec_sel1.Data
                            && (x.ComplexToReal ? 1 : 0) == (c2r.Data == 1 ? 1 : 0))
                            .FirstOrDefault();
                        if (settings.Name == null)
                        {
                            // Only when selection 7 is in use must dec_sel2 match as well.
                            settings = table.Where(x =>
                                    x.DecimationSelection1 == 7
                                    && x.DecimationSelection1 == dec_sel1.Data
                                    && x.DecimationSelection2 == dec_sel2.Data
                                    && (x.ComplexToReal ? 1 : 0) == (c2r.Data == 1 ? 1 : 0))
                                .FirstOrDefault();
                        }

                        // If neither pass finds a row, the selector keeps its previous index.
                        if (settings.Name != null)
                        {
                            // Valid configuration
                            decimationSelect.Data = settings.Index;
                        }
                    }));
            }
        }

        private void CreateGlobalParameters()
        {
            // These are constants; the 3,000,000,000 default for Fs lies between them.
            this.CreateVirtualParameter<decimal>("MaxRate", "MaxRate", 3100000000);
            this.CreateVirtualParameter<decimal>("MinRate", "MinRate", 2500000000);

            this.fsParameter = this.CreateVirtualParameter<decimal>("Fs", "Fs", 3000000000);
            
            var pllStatusParameter = this.CreateVirtualParameter<bool>("PLL Locked", "PLL Locked", false);
            var pllLossOfLockParameter = this.CreateVirtualParameter<bool>("PLL Lock Lost", "PLL Lock Lost", false);

            // Enumerable.First throws InvalidOperationException if no register map holds a
            // register at this address.
            var pllStatusRegister = MemoryMap.RegisterMaps.SelectMany(rm => rm.Registers).First(r => r.Address == 0x56F);
            var pllStatusRegisterParameter = new RegisterDeviceParameter(pllStatusRegister);
            
            // Both flags are derived from one register parameter. For example, a value of 0x88
            // sets both to true, while 0x80 sets only PLL Locked.
            this.CreateForwardBinding(pllStatusParameter, pllStatusRegisterParameter, (source, target) => pllStatusParameter.Data = (pllStatusRegisterParameter.Data & 0x80) != 0);
            this.CreateForwardBinding(pllLossOfLockParameter, pllStatusRegisterParameter, (source, target) => pllLossOfLockParameter.Data = (pllStatusRegisterParameter.Data & 0x08) != 0);

            // These stay 0 until the binding runs. With Fs at 3,000,000,000 they become
            // 1,500,000,000, 750,000,000 and 375,000,000.
            this.CreateTargetVirtualParameter<decimal>("Fs/2", "Fs/2", 0m, this.fsParameter, (source, target) => target.SetFirst(source.GetFirst<decimal>() / 2m));
            this.CreateTargetVirtualParameter<decimal>("Fs/4", "Fs/4", 0m, this.fsParameter, (source, target) => target.SetFirst(source.GetFirst<decimal>() / 4m));
            this.CreateTargetVirtualParameter<decimal>("Fs/8", "Fs/8", 0m, this.fsParameter, (source, target) => target.SetFirst(source.GetFirst<decimal>() / 8m));

            // The speed grade is scaled by one million; for example, a grade of 3000 gives
            // 3,000,000,000.
            this.CreateVirtualParameter<decimal>("Clock Input", "ClockInput", ChipProperties.DefaultSpeedGrade * 1e6m);

            this.CreateVirtualParameter<bool>("Reload Wizard", "reload_wizard", false);

            // The validator maps the labels On and Off onto true and false.
            var falseTrue = new VirtualEnumerationValidator<bool>(new[]
            {
                new EnumerationElement<bool>("On", true),
                new EnumerationElement<bool>("Off", false)
            });

            var cg_full_bw_mode_on_param = this.CreateVirtualParameter<bool>("FullBandwidthMode (readonly)", "FullBandwidthMode", false, falseTrue, Widgets.RadioButton);
            // The flag is true only when chip_app_mode is 0.
            this.CreateForwardBinding(cg_full_bw_mode_on_param, chipAppMode, (source, target) => target.SetFirst<bool>(source.GetFirst<int>() == 0));
            
            // The ids are matched case-insensitively and sorted by lower-cased text. Lexical order
            // equals DDC index order only while the indices are single digits.
            string[] regionIds = Enumerable.Range(0, ChipProperties.TotalDDCs).Select(n => $"ddc_{n}_c2r_en").ToArray();
            var c2Selectors = this.Parameters.OfType<IDeviceParameter<int>>().Where(p => regionIds.Contains(p.UniqueId, StringComparer.OrdinalIgnoreCase)).OrderBy(p => p.UniqueId.ToLower()).ToArray();
            // The reverse converter is null, so chip_i_only is only ever written from the
            // selectors and the app mode, never the other way round.
            this.InternalParameterBindings.CreateBinding(chipIOnly, c2Selectors.Concat(new[] { chipAppMode }), new ActionConverter(
                (source, target) =>
                {
                    // For example, if the mode yields 2 DDCs, chip_i_only becomes 1 only when the
                    // first two c2r selectors are both 1. With 0 DDCs the guard yields 0, where
                    // All on an empty sequence would have yielded true.
                    var ddcsInUse = ParameterCalculations.NumberOfDdcs(chipAppMode.Data);
                    var selectors = c2Selectors.Take(ddcsInUse);
                    var isComplex = ddcsInUse > 0 && selectors.Take(ddcsInUse).All(s => s.Data == 1);
                    chipIOnly.Data = isComplex ? 1 : 0;
                }, null));
            // Per-DDC bandwidth placeholders, with no binding here.
            for (var i = 0; i < ChipProperties.TotalDDCs; i++)
            {
                var name = $"ddc_{i}_bandwidth";
                this.CreateVirtualParameter<decimal>(name, name, 0m);
            }
        }

        private void CreateJesdParameters()
        {
            // Fout has no value of its own; it is recalculated by the binding below.
            var fsxn = this.CreateVirtualParameter<decimal>("Fout", "Fout", 0m);
            // Three decimal factors with no binding in this class.
            this.CreateVirtualParameterEnum("Fs x 4 Operation", "fsx4mode", 1m, new[] { new EnumerationElement<decimal>("Fs x 4 Disabled", 1m), new EnumerationElement<decimal>("Fs x 4 Enabled (AD9208 L/M = 8/2)", .8m), new EnumerationElement<decimal>("Fs x 4 Enabled (AD9699 L/M = 4/1)", .4m), }, Widgets.RadioButton);

            this.InternalParameterBindings.CreateBinding(fsxn, new IDeviceParameter[] { this.fsParameter, this.chipDecimationRatio }, new ActionConverter((source, target) =>
            {
                // Decimal division throws DivideByZeroException if the converted ratio is 0;
                // otherwise Fout is Fs divided by the ratio, and it is one-way.
                var decimation = ParameterCalculations.ConvertParameterToChipDecRatio(this.chipDecimationRatio.Data);
                target.SetFirst(this.fsParameter.Data / decimation);
            }, null));
            

            // The upper bound of this range is later replaced by the FPGA-name binding.
            var laneLineRate = this.CreateVirtualParameterRange("LaneLineRate", "LaneLineRate", ChipProperties.InitLaneRate, ChipProperties.MinLaneRate, ChipProperties.MaxLaneRate, ChipProperties.IncrementLaneRate);
            this.CreateVirtualParameter<decimal>("RefClock", "RefClock", 0m);
            
            this.CreateVirtualParameterEnum<string>("Jesd_params_valid", "Jesd_params_valid", "Valid",
            new[]
            {
                new EnumerationElement<string>("Valid", "Valid"),
                new EnumerationElement<string>("No FPGA Support", "No FPGA Support"),
                new EnumerationElement<string>("Unsupported", "Unsupported"),
            });


            this.CreateVirtualParameterEnum<string>("DDC_params_valid", "DDC_params_valid", "Valid",
            new[]
            {
                new EnumerationElement<string>("Valid", "Valid"),
                new EnumerationElement<string>("DDC 0 decimation is an invalid match combination", "DDC 0 decimation is an invalid match combination"),
                new EnumerationElement<string>("DDC 1 decimation is an invalid match combination", "DDC 1 decimation is an invalid match combination"),
                new EnumerationElement<string>("DDC 2 decimation is an invalid match combination", "DDC 2 decimation is an invalid match combination"),
                new EnumerationElement<string>("DDC 3 decimation is an invalid match combination", "DDC 3 decimation is an invalid match combination"),
            });

            // Backing parameters for the DdcValidationResult and JesdValidationResult properties.
            this.ddcValidationResult = this.CreateVirtualParameter<string>("DDC Validation", "DDC_Validation_Result", "Valid");
            this.jesdValidationResult = this.CreateVirtualParameter<string>("JESD Validation", "Jesd_Validation_Result", "Valid");

            // The stored value is the count minus one: 0 means one converter and 1 means two.
            var jesd_m_adc = this.CreateVirtualParameter<int>("(M) Converters", "jtx_m_cfg_adc", 1, new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("1 Converter (Channel A)", 0),
                new EnumerationElement<int>("2 Converters (Channel A + B)", 1)
            }), Widgets.RadioButton);

            // The same minus-one encoding applies: 0, 1, 3 and 7 stand for 1, 2, 4 and 8.
            this.CreateVirtualParameter<int>("(M) Virtual Converters", "jtx_m_cfg_ddc", 1, new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("1 Virtual Converter", 0),
                new EnumerationElement<int>("2 Virtual Converters", 1),
                new EnumerationElement<int>("4 Virtual Converters", 3),
                new EnumerationElement<int>("8 Virtual Converters", 7)
            }), Widgets.Combo);

            var boardType = this.CreateVirtualParameter<string>("FPGA_Board_Name", "FPGA_Board_Name", "");

            // Again the count minus one; the default of 7 selects eight lanes.
            var jesd_l_adc = this.CreateVirtualParameterEnum<int>("(L) Lanes", "jtx_l_adc", 7, new[]
            {
                new EnumerationElement<int>("L = 1", 0),
                new EnumerationElement<int>("L = 2", 1),
                new EnumerationElement<int>("L = 3", 2),
                new EnumerationElement<int>("L = 4", 3),
                new EnumerationElement<int>("L = 8", 7),
            }, Widgets.RadioButton);

            // The jtx_l_cfg register parameter is bound to the lane enum so that the two stay
            // linked.
            var jesd_l_adc_param = this.Parameters["jtx_l_cfg"];
            
            this.CreateBinding<int>(jesd_l_adc_param,
                jesd_l_adc);

            // Unlike M and L, the S and HD values store the count itself.
            this.CreateVirtualParameterEnum("(S) Samp/Conv/Frame", "jtx_s_adc", (byte)1, new[]
            {
                new EnumerationElement<byte>("S = 1", 1),
                new EnumerationElement<byte>("S = 2", 2),
                new EnumerationElement<byte>("S = 4", 4),
                new EnumerationElement<byte>("S = 8", 8)
            }, Widgets.TextBox);

            this.CreateVirtualParameterEnum("(HD) High Density Mode", "jtx_hd_adc", (byte)0, new[]
            {
                new EnumerationElement<byte>("HD = 0 (disabled)", 0),
                new EnumerationElement<byte>("HD = 1 (enabled)", 1)
            }, Widgets.TextBox);

            // Each time fpgaName changes, the name is copied into FPGA_Board_Name at User level
            // and the lane-rate limit is chosen by name prefix.
            this.CreateForwardBinding(laneLineRate, fpgaName, (provider, consumer) =>
            {
                var fpga = provider.GetFirst<string>();
                boardType.SetData(DeviceDataLevel.User, fpga);

                // Besides raising the limit, this branch drops the converter selection to 0, but
                // only on the first detection.
                if (fpga.StartsWith("ADS7"))
                {
                    // The connected flags live on the base type and are static, so the converter
                    // count is forced only once per process. ChipProperties.MaxLaneRate
                    // is changed globally as well, not just for this instance.
                    ChipProperties.MaxLaneRate = 12.5e9m;
                    laneLineRate.SetValidatorRange(ChipProperties.MinLaneRate, ChipProperties.MaxLaneRate);
                    if (!StandardCaptureChipEx.ADS7Connected)
                    {
                        StandardCaptureChipEx.ADS7Connected = true;

                        if (jesd_m_adc != null) 
                           { jesd_m_adc.Data = 0; }
                    }
                }
                else if (fpga.StartsWith("ADS8"))
                {
                    // This branch sets a different lane-rate ceiling and raises its flag, but
                    // leaves the converter selection unchanged.
                    ChipProperties.MaxLaneRate = 15e9m;
                    laneLineRate.SetValidatorRange(ChipProperties.MinLaneRate, ChipProperties.MaxLaneRate);
                    if (!StandardCaptureChipEx.ADS8Connected)
                    {
                        StandardCaptureChipEx.ADS8Connected = true;
                    }
                }
            });
        }

        /// <summary>
        /// Converts between each DDC's phase-increment register and a frequency in Hz, with
        /// FtwScale and Fs as the scale.
        /// </summary>
        private void CreateNcoFrequencyParameters()
        {
            var ftwScale = ChipProperties.FtwScale;

            for (var i = 0; i < ChipProperties.TotalDDCs; i++)
            {
                var nco = this.CreateVirtualParameter<decimal>($"DDC {i} NCO Frequency", $"ddc_{i}_nco_freq", 0, Widgets.ComboBox);
                this.MemoryMap.Parameters.TryGetParameter($"ddc_{i}_phase_inc", out var phase_inc);
                // A DDC without a ddc_{i}_phase_inc parameter gets the frequency parameter but no
                // binding.
                if (phase_inc != null)
                {
                    this.InternalParameterBindings.CreateBinding(nco, new IDeviceParameter[] { phase_inc, this.fsParameter }, new ActionConverter((provider, consumer) =>
                    {
                        var fs = this.fsParameter.Data;
                        // Hz equals phase_inc times Fs divided by FtwScale. For example, a scale
                        // of 1000, a phase_inc of 250 and Fs 3,000,000,000 give 750,000,000.
                        var results = (decimal)provider.GetFirst<BigInteger>() * fs / ftwScale;
                        consumer.SetFirst(results);
                    }, (provider, consumer) =>
                    {
                        var fs = this.fsParameter.Data;
                        var hz = provider.GetFirst<decimal>();
                        // With Fs 3,000,000,000, -1,500,000,000 is accepted, while 1,500,000,000
                        // throws.
                        if (hz < -fs / 2 || hz >= fs / 2)
                        {
                            throw new ArgumentOutOfRangeException("NCO frequency out of range. Must be -fs/2 <= Fnco < fs/2.");
                        }

                        // Halves round away from zero. With a scale of 1000 and Fs 3,000,000,000,
                        // 1,500,000 Hz gives 0.5 and so 1, while -1,500,000 Hz gives -1.
                        BigInteger results = (BigInteger)Math.Round(hz * ftwScale / fs, MidpointRounding.AwayFromZero);
                        consumer.SetFirst(results);
                    }));
                }
            }
        }

        /// <summary>
        /// Each DDC gets a flag that is true while the app mode's DDC count exceeds the DDC's
        /// index, and that flag becomes the root of an enable entry.
        /// </summary>
        private void CreatePowerdowns()
        {
            for (int i = 0; i < ChipProperties.TotalDDCs; i++)
            {
                var nameMask = ChipProperties.DdcPowerdownNameMask(i);
                var param = this.CreateVirtualParameter<bool>(nameMask, nameMask, false);
                // C# shares a for loop's variable across iterations, so the lambda captures this
                // per-iteration copy rather than i itself.
                var curValue = i;
                this.CreateForwardBinding(param, this.chipAppMode, (source, target) =>
                {
                    // For example, if the mode yields 2 DDCs, the flags for DDC 0 and DDC 1 are
                    // true and the rest are false.
                    target.SetFirst(ParameterCalculations.NumberOfDdcs(source.GetFirst<int>()) > curValue);
                });

                // The c2r register, if present, is added beneath this DDC's flag in the enable
                // hierarchy.
                var powerdown = this.EnableHierarchy.AddEnable(null, param, false);
                if (this.MemoryMap.Parameters.TryGetParameter($"ddc_{i}_c2r_en", out var c2r))
                {
                    this.EnableHierarchy.AddEnable(powerdown, c2r, false);
                }
            }
        }

        private void CreateWizardParameters()
        { 
            this.CreateVirtualParameter<decimal>("BandwidthPerDDC", "BandwidthPerDDC", 0m);

            // Only the values 2 and 6 are allowed; the binding below links them to the encoding
            // virtual parameter.
            var encoding = this.CreateVirtualParameter<int>("Encoding", "captureEncoding", 2, new VirtualEnumerationValidator<int>(new[]
            {
                new EnumerationElement<int>("Two's Complement", 2),
                new EnumerationElement<int>("Offset Binary", 6)
            }), Widgets.RadioButton);
            this.CreateBinding<int>(this.Parameters["virtual-parameter-encoding"], encoding);

        }
        #region JESD STATUS BIT DEFINITION
        /// <summary>
        /// Six status flags that default to false, with no binding in this class.
        /// </summary>
        private void createJESDLinkStatusParameter()
        {
            this.CreateVirtualParameter<bool>("JESD CLK ERR", "jesdClkErr", false);
            this.CreateVirtualParameter<bool>("JESD REC CLK ERR", "jesdRecClkErr", false);
            this.CreateVirtualParameter<bool>("JESD RESET ERR", "jesdResetErr", false);
            this.CreateVirtualParameter<bool>("JESD CGS ERR", "jesdCgsErr", false);
            this.CreateVirtualParameter<bool>("JESD ILAS ERR", "jesdIlasErr", false);
            this.CreateVirtualParameter<bool>("FIFO Read READY", "fifoReadReady", false);
            #endregion
         }
    }
}

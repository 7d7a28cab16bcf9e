/*
 * Builds a layer of virtual parameters for a two-DDC converter chip on top of the register-backed
 * parameters that StandardMemoryChip supplies. InitializeParameters first caches a few register
 * parameters. It then creates virtual values for sample rate, clock divider, NCO frequencies, DDC
 * powerdowns, JESD output rate, pair and VDR selectors, and per-pair wizard copies. Each is tied
 * to registers or to other virtual values through ActionConverter lambdas; some work one way and
 * some both ways. Most bindings read the shared fsParameter, so the Fs setup has to run before the
 * steps that use it. When the chip gets a board parent, OnParentChanged widens the Fs range and
 * clamps Fs into it.
 */
namespace Chip.AD6684
{
	using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Numerics;
    using System.Text.RegularExpressions;
    using DortaTor.Csa;
	using DortaTor.Csa.Classes;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Boards;
    using DortaTor.Csa.Evaluation.Chips.Standard;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
    using DortaTor.Csa.Evaluation.MemoryMap;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// A chip implementation for the AD6684
    /// </summary>
    public sealed class AD6684Chip : StandardMemoryChip
    {
        #region Constants and Static Fields

        /// <summary>
        /// Powerdown name mask.
        /// </summary>
        private const string DdcPowerdownNameMask = @"ChipOperatingModeDDC{0}powerdown";

        /// <summary>
        /// The ddcCount.
        /// </summary>
        private static int ddcCount = 2;

        #endregion

        #region Fields

        /// <summary>
        /// The chip app mode.
        /// </summary>
        private IDeviceParameter<int> chipAppMode;

        /// <summary>
        /// The chip decimation ratio.
        /// </summary>
        private IDeviceParameter<int> chipDecimationRatio;

        /// <summary>
        /// validator for the max
        /// sample rate
        /// </summary>
        private VirtualParameter<decimal> maxRate;

        /// <summary>
        /// The Fs validator.
        /// </summary>
        private VirtualRangeValidator<decimal> fsValidator;

        /// <summary>
        /// contains the decimal value of Fs
        /// </summary>
        private IDeviceParameter<decimal> fsParameter;

        /// <summary>
        /// ab pair cmd enable
        /// </summary>
        private IDeviceParameter<int> spiABCmdEn;

        /// <summary>
        /// Board info
        /// </summary>
        private BoardInfo boardInfo;

        /// <summary>
        /// cd pair cmd enable
        /// </summary>
        private IDeviceParameter<int> spiCDCmdEn;

        /// <summary>
        /// variable decimation mode
        /// </summary>
        private IDeviceParameter<int> vdrSelWideband;

        /// <summary>
        /// variable decimation mode
        /// </summary>
        private IDeviceParameter<int> vdrComplexEn;

        #endregion
        /// <summary>
        /// Does no work of its own; every parameter is created later in InitializeParameters.
        /// </summary>
        public AD6684Chip()
        {
        }

        /// <summary>
        /// Initializes the parameters.
        /// </summary>
        protected override void InitializeParameters()
        {
            // These six lookups run first because the Create methods below read the cached fields.
            // A cast fails if a register parameter does not have the int type.
            this.chipAppMode = (IDeviceParameter<int>)this.Parameters["chip_app_mode"];
            this.chipDecimationRatio = (IDeviceParameter<int>)this.Parameters["chip_dec_ratio"];
            this.spiABCmdEn = (IDeviceParameter<int>)this.Parameters["spi_ab_cmd_en"];
            this.spiCDCmdEn = (IDeviceParameter<int>)this.Parameters["spi_cd_cmd_en"];
            this.vdrSelWideband = (IDeviceParameter<int>)this.Parameters["vdr_sel_wideband"];
            this.vdrComplexEn = (IDeviceParameter<int>)this.Parameters["vdr_complex_en"];

            // The order matters: CreateGlobalParameters creates fsParameter, which the NCO and
            // JESD bindings read. CreatePairsForWizard runs last because it clones Fout,
            // LaneLineRate, RefClock and the DDC bandwidth values, and First throws if any of them
            // is missing.
            this.CreateGlobalParameters();
            this.CreateNcoFrequencyParameters();
            this.CreatePowerdowns();
            this.CreateJesdParameters();
            this.CreateWizardParameters();
            this.CreatePairSelectionParameters();
            this.CreateVDRBandwidthParameter();
            this.CreatePairsForWizard();
            // Runs after every Create step, so the refresh covers all bindings made above.
            this.InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// Called when the parent of this chip instance is changed</summary>
        /// <param name="e">Provides both old and new values.</param>
        protected override void OnParentChanged(ValueChangedEventArgs<IObjectNode> e)
        {
            // The base handler runs first so that Parent is already updated when the board info is
            // read below.
            base.OnParentChanged(e);
            // A parent whose Info is not a BoardInfo leaves boardInfo null, and the Fs limits then
            // keep their current values.
            this.boardInfo = this.Parent == null ? null : Parent.Info as BoardInfo;
            if (this.boardInfo != null)
            {
                // This relies on CreateGlobalParameters having already set maxRate, fsValidator
                // and fsParameter. The range becomes 0 to 1.25 GHz.
                decimal newMaxRate = 1250000000m;
                this.maxRate.Data = newMaxRate;
                this.fsValidator.SetRange(0m, newMaxRate);
                // Clamps Fs into the new range. For example, Fs at 500 MHz stays at 500 MHz, while
                // 1.3 GHz would drop to 1.25 GHz.
                this.fsParameter.Data = Math.Min(this.fsParameter.Data, this.fsValidator.Max);
            }
        }

        /// <summary>
        /// Creates and adds unsorted parameters.
        /// </summary>
        private void CreateGlobalParameters()
        {
            // All Fs related
            {
                // The initial maximum of 1.25 GHz matches the value that OnParentChanged writes
                // later.
                this.maxRate = new VirtualParameter<decimal>("MaxRate", "MaxRate", 1250000000m);
                this.InternalParameters.Add(this.maxRate);

                // Fs starts with an accepted range of 0 to 1 GHz, and OnParentChanged resets this
                // range once a board parent is set.
                this.fsValidator = new VirtualRangeValidator<decimal>(0, 1000000000m);

                // Fs starts at 500 MHz. The Fs/2, Fs/4, Fs/8, clock, Fout and NCO bindings all
                // read this parameter.
                this.fsParameter = new VirtualParameter<decimal>("Fs", "Fs", 500000000m, this.fsValidator);
                this.InternalParameters.Add(this.fsParameter);

                // PLL Lock Parameter
                VirtualParameter<bool> pllLockParameter = new VirtualParameter<bool>("PLL Locked", "PLL Locked", false);
                // The PLL flag is a read-only view of a status register, filled only by the
                // binding below.
                this.InternalParameters.Add(pllLockParameter);
                // Looks for the register at address 0x56F across every register map; First throws
                // if none matches. The converter reports locked only when the whole register value
                // is exactly 128, so any other bit pattern reads as unlocked.
                var statRegister = new RegisterDeviceParameter(this.MemoryMap.RegisterMaps.SelectMany(rm => rm.Registers).First(r => r.Address == 0x56F));
                this.InternalParameterBindings.CreateBinding(pllLockParameter, statRegister, new ActionConverter((source, target) => target.SetFirst(source.GetFirst<BigInteger>() == 128)));

                // Fs/2, Fs/4 and Fs/8 start at 0 and get their values only through the one-way
                // bindings below. With Fs at 500 MHz they read 250, 125 and 62.5 MHz.
                var fsh = this.InternalParameters.Add(new VirtualParameter<decimal>("Fs/2", "Fs/2", 0));
                var fsq = this.InternalParameters.Add(new VirtualParameter<decimal>("Fs/4", "Fs/4", 0));
                var fso = this.InternalParameters.Add(new VirtualParameter<decimal>("Fs/8", "Fs/8", 0));
                this.InternalParameterBindings.CreateBinding(fsh, this.fsParameter, new ActionConverter((source, target) => target.SetFirst(source.GetFirst<decimal>() / 2m)));
                this.InternalParameterBindings.CreateBinding(fsq, this.fsParameter, new ActionConverter((source, target) => target.SetFirst(source.GetFirst<decimal>() / 4m)));
                this.InternalParameterBindings.CreateBinding(fso, this.fsParameter, new ActionConverter((source, target) => target.SetFirst(source.GetFirst<decimal>() / 8m)));

                // Clock parameters
                var clkDivEnumValidator = new VirtualEnumerationValidator<int>(new[] 
                { 
                    new DortaTor.Csa.Classes.EnumerationElement<int>("Divide By 1", 0),
                    new DortaTor.Csa.Classes.EnumerationElement<int>("Divide By 2", 1),
                    new DortaTor.Csa.Classes.EnumerationElement<int>("Divide By 4", 3),
                    new DortaTor.Csa.Classes.EnumerationElement<int>("Divide By 8", 7) 
                });
                // The stored enumeration value is the divisor minus one: 0, 1, 3 and 7 give divide
                // by 1, 2, 4 and 8. The default of 1 means divide by 2.
                var clkDivBuffer = new VirtualParameter<int>("Clock Divider Buffer", "ClkDivBuffer", 1, clkDivEnumValidator);
                this.InternalParameters.Add(clkDivBuffer);

                // The initial clock input is Fs times the divisor: 500 MHz × (1 + 1) = 1 GHz, so
                // the two values agree before any binding runs.
                var clkDivValue = this.fsParameter.Data * (clkDivBuffer.Data + 1);
                var clk = this.InternalParameters.Add(new VirtualParameter<decimal>("Clock Input", "ClockInput", clkDivValue));
                // Fs is the target here and is derived from the clock input and the divider
                // buffer. Nothing writes back to the clock input from Fs.
                this.InternalParameterBindings.CreateBinding(this.fsParameter, new IDeviceParameter[] { clk, clkDivBuffer }, new ActionConverter((source, target) =>
                {
                    // The converter reads clk and clkDivBuffer directly instead of its source
                    // argument. For example, a 1 GHz clock with buffer value 3 gives 1 GHz / 4 =
                    // 250 MHz.
                    var div = clkDivBuffer.Data + 1;
                    target.SetFirst(clk.Data / div);
                }));

                // Create all params that interface to more analog variables
                var fbMode = new VirtualEnumerationValidator<bool>(new[] 
                { 
                    new DortaTor.Csa.Classes.EnumerationElement<bool>("On", true), 
                    new DortaTor.Csa.Classes.EnumerationElement<bool>("Off", false)
                });
                // Derived only from chip_app_mode: it is true when the app mode is 0 and false for
                // any other mode.
                var fullBw = this.InternalParameters.Add(new VirtualParameter<bool>("FullBandwidthMode (readonly)", "FullBandwidthMode", false, fbMode, Widgets.ComboBox));
                this.InternalParameterBindings.CreateBinding(fullBw, this.chipAppMode, new ActionConverter((source, target) => target.SetFirst(source.GetFirst<int>() == 0)));

                // Complex to Real Params
                {
                    // First throws if no parameter has the id chip_i_only. The as cast yields null
                    // if that parameter is not an int parameter.
                    var chipIOnly = this.Parameters.First(p => p.UniqueId == "chip_i_only") as IDeviceParameter<int>;
                    var complexIParams = "ddc_0_c2r_en,ddc_1_c2r_en".Split(',');
                    // The ids are matched without regard to case and sorted by lower-cased id, so
                    // ddc_0_c2r_en always comes before ddc_1_c2r_en. This order matters for the
                    // Take below.
                    var c2rParams = this.Parameters
                        .Where(p => complexIParams.Contains(p.UniqueId, StringComparer.OrdinalIgnoreCase))
                        .OfType<IDeviceParameter<int>>().OrderBy(p => p.UniqueId.ToLower()).ToArray();

                    // chip_i_only is the target; it is recomputed whenever either C2R enable or
                    // the app mode changes.
                    this.InternalParameterBindings.CreateBinding(chipIOnly,
                        c2rParams.Concat(new[] { this.chipAppMode }),
                        new ActionConverter((source, target) =>
                        {
                            // App mode 1 means one active DDC and app mode 2 means two. Every
                            // other value counts as none.
                            var activeDdcs = this.chipAppMode.Data == 1 ? 1 :
                                      this.chipAppMode.Data == 2 ? 2 :
                                      0;

                            // Only the first activeDdcs C2R enables are checked. For example, with
                            // app mode 1, ddc_0_c2r_en = 1 and ddc_1_c2r_en = 0, chip_i_only
                            // becomes 1. With app mode 0 it is always 0, because no DDC is active.
                            var relevantComplexIs = c2rParams.Take(activeDdcs);
                            var chipIOnlyState = activeDdcs > 0
                                && relevantComplexIs
                                    .Take(activeDdcs)
                                    .All(s => s.Data == 1);

                            chipIOnly.Data = chipIOnlyState ? 1 : 0;
                        }));
                }

                // These bandwidth values have no binding here. They exist so CreatePairsForWizard
                // can find and copy them.
                this.InternalParameters.Add(new VirtualParameter<decimal>("ddc_0_bandwidth", "ddc_0_bandwidth", 0m));
                this.InternalParameters.Add(new VirtualParameter<decimal>("ddc_1_bandwidth", "ddc_1_bandwidth", 0m));
            }
        }

        /// <summary>
        /// Maps the pair of registers vdr_sel_wideband and vdr_complex_en to and from a single
        /// four-value mode selector.
        /// </summary>
        private void CreateVDRBandwidthParameter()
        {
            var vdrModeEnumValidator = new VirtualEnumerationValidator<int>(new[] 
            { 
                new EnumerationElement<int>("Dual Real 25% Bandwidth", 0),
                new EnumerationElement<int>("Dual Complex 25% Bandwidth*", 1),
                new EnumerationElement<int>("Dual Complex 43% Bandwidth**", 2),
                new EnumerationElement<int>("Invalid", 3)
            });

            var vdrMode = new VirtualParameter<int>("VDRMode", "VDRMode", 0, vdrModeEnumValidator);
            this.InternalParameters.Add(vdrMode);

            this.InternalParameterBindings.CreateBinding(
                vdrMode,
                new IDeviceParameter[] { this.vdrSelWideband, this.vdrComplexEn },
                new ActionConverter(
                    (source, target) =>
                    {
                        // The forward converter covers the four 0/1 combinations, with wideband=1
                        // and complex=0 reported as 3 ("Invalid"). Register values outside 0 and 1
                        // leave VDRMode unchanged.
                        if (this.vdrSelWideband.Data == 0 &&
                            this.vdrComplexEn.Data == 0)
                        {
                            vdrMode.Data = 0;
                        }
                        else if (this.vdrSelWideband.Data == 0 &&
                            this.vdrComplexEn.Data == 1)
                        {
                            vdrMode.Data = 1;
                        }
                        else if (this.vdrSelWideband.Data == 1 &&
                            this.vdrComplexEn.Data == 1)
                        {
                            vdrMode.Data = 2;
                        }
                        else if (this.vdrSelWideband.Data == 1 &&
                                this.vdrComplexEn.Data == 0)
                        {
                            vdrMode.Data = 3;
                        }
                    },
                    (source, target) =>
                    {
                        // Writing back handles only modes 0 to 2. Selecting 3 ("Invalid") writes
                        // nothing to the registers.
                        if (vdrMode.Data == 0)
                        {
                            this.vdrSelWideband.Data = 0;
                            this.vdrComplexEn.Data = 0;
                        }
                        else if (vdrMode.Data == 1)
                        {
                            this.vdrSelWideband.Data = 0;
                            this.vdrComplexEn.Data = 1;
                        }
                        else if (vdrMode.Data == 2)
                        {
                            this.vdrSelWideband.Data = 1;
                            this.vdrComplexEn.Data = 1;
                        }
                    }
                    ));
        }

        /// <summary>
        /// Combines the two SPI command enables into one selector for pair AB, pair CD, or Invalid.
        /// </summary>
        private void CreatePairSelectionParameters()
        {
            var pairSelectEnumValidator = new VirtualEnumerationValidator<int>(new[] 
            { 
                new EnumerationElement<int>("Pair AB", 0),
                new EnumerationElement<int>("Pair CD", 1),
                new EnumerationElement<int>("Invalid", 2)
            });

            var pairSelect = new VirtualParameter<int>("PairSelect", "PairSelect", 0, pairSelectEnumValidator);
            this.InternalParameters.Add(pairSelect);
            this.InternalParameterBindings.CreateBinding(
                pairSelect,
                new IDeviceParameter[] { this.Parameters["spi_ab_cmd_en"], this.Parameters["spi_cd_cmd_en"] },
                new ActionConverter(
                    (source, target) =>
                    {
                        // Equal enables, whether both 0 or both 1, mean no single pair is chosen,
                        // so the selector shows 2. If the values differ but neither is 1, the
                        // selector keeps its old value.
                        if (spiABCmdEn.Data == spiCDCmdEn.Data)
                        {
                            pairSelect.Data = 2;
                        }
                        else if (spiABCmdEn.Data == 1)
                        {
                            pairSelect.Data = 0;
                        }
                        else if (spiCDCmdEn.Data == 1)
                        {
                            pairSelect.Data = 1;
                        }
                    },
                    (source, target) =>
                    {
                        // Writing back sets exactly one enable for pair AB or pair CD. Selecting 2
                        // writes nothing, so the registers keep their state.
                        if (pairSelect.Data == 0)
                        {
                            spiABCmdEn.Data = 1;
                            spiCDCmdEn.Data = 0;
                        }
                        else if (pairSelect.Data == 1)
                        {
                            spiABCmdEn.Data = 0;
                            spiCDCmdEn.Data = 1;
                        }
                    }
                    ));
        }

        /// <summary>
        /// Creates and adds the JESD parameters.
        /// </summary>
        private void CreateJesdParameters()
        {
            // Fout starts at 0 and is only ever derived, never written back to Fs or to the
            // decimation ratio.
            VirtualParameter<decimal> foutParameter = new VirtualParameter<decimal>("Fout", "Fout", 0m);
            this.InternalParameters.Add(foutParameter);

            this.InternalParameterBindings.CreateBinding(
                foutParameter,
                new IDeviceParameter[] { this.fsParameter, this.chipDecimationRatio },
                new ActionConverter(
                    (source, target) =>
                    {
                        // The raw chip_dec_ratio value is used as a power of two. For example, Fs
                        // = 500 MHz with ratio 2 gives 500 / 4 = 125 MHz. Math.Pow returns an
                        // exact double for these small integer exponents, so the decimal cast is
                        // exact.
                        decimal dec = (decimal)Math.Pow(2.0, this.chipDecimationRatio.Data);
                        target.SetFirst(this.fsParameter.Data / dec);
                    })
                );

            // LaneLineRate is limited to 1.5625 GHz through 15 GHz. It has no binding in this
            // method and exists mainly to be cloned per pair.
            this.InternalParameters.Add(
                new VirtualParameter<decimal>(
                    "LaneLineRate",
                    "LaneLineRate",
                    0m,
                    new VirtualRangeValidator<decimal>(1.5625E9m, 1.5E10m)
                )
            );

            // RefClock has no binding here; it exists to be cloned per pair by
            // CreatePairsForWizard.
            this.InternalParameters.Add(new VirtualParameter<decimal>("RefClock", "RefClock", 0m));
        }

        /// <summary>
        /// Creates the NCO frequency parameters.
        /// </summary>
        private void CreateNcoFrequencyParameters()
        {
            // The phase increment is a 48-bit tuning word, so frequency = word × Fs / 2^48. A
            // double holds 2^48 exactly.
            var ftwScale = (decimal)Math.Pow(2, 48);

            // All Virtual parameter frequency values are always synce with Freq values in hardware.
            for (int ddcNum = 0; ddcNum < ddcCount; ddcNum++)
            {
                IDeviceParameter phaseIncParam;
                var ddcFreqVirtual = new VirtualParameter<decimal>(string.Format(CultureInfo.InvariantCulture, "DDC {0} NCO Frequency", ddcNum), string.Format(CultureInfo.InvariantCulture, "ddc_{0}_nco_freq", ddcNum), 0m);
                this.InternalParameters.Add(ddcFreqVirtual);

                // If a DDC has no ddc_N_phase_inc parameter, its frequency value stays at 0 and
                // has no binding.
                this.MemoryMap.Parameters.TryGetParameter(string.Format(CultureInfo.InvariantCulture, "ddc_{0}_phase_inc", ddcNum), out phaseIncParam);
                if (phaseIncParam != null)
                {
                    this.InternalParameterBindings.CreateBinding(
                        ddcFreqVirtual,
                        new IDeviceParameter[] { phaseIncParam, this.fsParameter },
                        new ActionConverter(
                             (provider, consumer) =>
                            {
                                var fs = this.fsParameter.Data;
                                var valTtf = (decimal)provider.GetFirst<BigInteger>();
                                // Forward example: with Fs = 500 MHz and word 2^46
                                // (70368744177664), 2^46 × 500e6 / 2^48 = 125 MHz. Because Fs is
                                // also a source, changing Fs rescales the shown frequency for the
                                // same word.
                                var val = valTtf * fs / ftwScale;

                                consumer.SetFirst(val);
                            },
                            (provider, consumer) =>
                            {
                                var ttf = 0m;
                                var fs = this.fsParameter.Data;
                                var val = provider.GetFirst<decimal>();
                                if (fs > 0m)
                                {
                                    // Reverse example: 125 MHz at Fs = 500 MHz gives (125e6 %
                                    // 500e6) / 500e6 × 2^48 = 0.25 × 2^48 = 2^46. Frequencies at
                                    // or above Fs wrap through the modulo, so 625 MHz gives the
                                    // same word. A negative frequency keeps its sign under decimal
                                    // %, which gives a negative word.
                                    ttf = Math.Round((val % fs) / fs * ftwScale, MidpointRounding.AwayFromZero);
                                }

                                // When Fs is zero or negative, the division is skipped and a word
                                // of 0 is written.
                                consumer.SetFirst((BigInteger)ttf);
                            }));
                }
            }
        }

        /// <summary>
        /// Creates and adds the powerdowns.
        /// </summary>
        private void CreatePowerdowns()
        {
            // Creates one powerdown flag for each DDC up to ddcCount.
            for (int ddcNum = 0; ddcNum < ddcCount; ddcNum++)
            {
                // With the mask this gives names such as ChipOperatingModeDDC0powerdown.
                string name = string.Format(CultureInfo.InvariantCulture, DdcPowerdownNameMask, ddcNum);
                var powerdownPara = this.InternalParameters.Add(new VirtualParameter<bool>(name, name, false));

                ActionConverter pdownConverter;
                switch (ddcNum)
                {
                    // The DDC 0 flag reads true when chip_app_mode is 1 or 2 and false for 0 or
                    // any value above 2.
                    case 0:
                        pdownConverter = new ActionConverter(
                              (source, target) =>
                                    {
                                        target.SetFirst(source.GetFirst<int>() > 0 && source.GetFirst<int>() <= 2);
                                    });
                        break;
                    // The DDC 1 flag reads true only when chip_app_mode is exactly 2.
                    case 1:
                        pdownConverter = new ActionConverter(
                              (source, target) =>
                                    {
                                        target.SetFirst(source.GetFirst<int>() == 2);
                                    });
                        break;
                    default:
                        pdownConverter = null;
                        break;
                }

                // Each flag is the target of a one-way binding from chip_app_mode, so writing the
                // flag does not change the app mode.
                this.InternalParameterBindings.CreateBinding(
                      powerdownPara,
                      this.chipAppMode,
                      pdownConverter);

                // Adds the powerdown flag as a top-level entry in the enable hierarchy, with false
                // as the third argument. The entry is kept so the C2R enable can be nested under
                // it.
                DeviceParameterEnable powerdownEnable = this.EnableHierarchy.AddEnable(
                    null,
                    powerdownPara,
                    false);

                // Note:  All dual DDC will have C2R, but they may or may not have DCM or C2C appl_mode_combinations
                IDeviceParameter c2rPara;
                // If no ddc_N_c2r_en parameter exists, that DDC's powerdown entry simply has no
                // child.
                if (this.MemoryMap.Parameters.TryGetParameter(
                    string.Format(CultureInfo.InvariantCulture, "ddc_{0}_c2r_en", ddcNum),
                    out c2rPara))
                {
                    this.EnableHierarchy.AddEnable(
                     powerdownEnable,
                     c2rPara,
                     false);
                }
            }
        }

        /// <summary>
        /// BandwidthPerDDC starts at 0 and has no binding in this class.
        /// </summary>
        private void CreateWizardParameters()
        {
            this.InternalParameters.Add(new VirtualParameter<decimal>("BandwidthPerDDC", "BandwidthPerDDC", 0));
        }

        /// <summary>
        /// Makes two sets of copies, one for pair 0 and one for pair 1. Each copy takes the current
        /// value of its original, and gets a unique id with "_0" or "_1" added. The copies are not
        /// bound to their originals, so they keep the values they had when created.
        /// </summary>
        private void CreatePairsForWizard()
        {
            foreach (var pairs in Enumerable.Range(0, 2))
            {
                // These ids carry the prefix under which the virtual parameters made earlier are
                // listed. First throws if any of them is not present.
                var sharedParams = new List<string>()
                    {
                        "virtual-parameter-Fout",
                        "virtual-parameter-LaneLineRate",
                        "virtual-parameter-ddc_0_bandwidth",
                        "virtual-parameter-ddc_1_bandwidth",
                        "virtual-parameter-RefClock"
                    };

                // Register field ids copied as int parameters. Each copy keeps the original's
                // validator and widget.
                var messageParams = new List<string>()
                    {
                        "clkdiv_ratio", "chip_dec_ratio", "chip_app_mode", "jtx_np_cfg", "chip_i_only", "ddc_0_dec_sel", "ddc_0_c2r_en", "ddc_1_dec_sel", "ddc_1_c2r_en", "jtx_quick_cfg_M", "jtx_quick_cfg_L", "jtx_quick_cfg_F", "trm_vref_1p8", "trm_ibias_1p8_bufp"
                    };

                // Channel select fields that get a new enumeration for each pair instead of the
                // original validator.
                var sameAsAppMode = new List<string>()
                    {
                        "ddc_0_i_sel", "ddc_0_q_sel", "ddc_1_i_sel", "ddc_1_q_sel"
                    };

                foreach (var paramName in sharedParams)
                {
                    // Only decimal parameters are searched, so each shared id has to belong to a
                    // decimal parameter.
                    var originalParam = this.Parameters.OfType<IDeviceParameter<decimal>>().First(p => p.UniqueId == paramName);

                    var uniqueNamePair = paramName + "_" + pairs;
                    var pairedParam = new VirtualParameter<decimal>(paramName, uniqueNamePair, originalParam.Data, originalParam.Validator, originalParam.Widget);
                    this.InternalParameters.Add(pairedParam);
                }

                foreach (var paramName in messageParams)
                {
                    // The Regex removes a trailing "_page_" plus one digit before the lookup. None
                    // of the listed ids end that way, so they are looked up unchanged.
                    var originalParam = this.Parameters.OfType<IDeviceParameter<int>>().First(p => p.UniqueId == Regex.Replace(paramName, @"_page_\d$", string.Empty));
                    var uniqueNamePair = paramName + "_" + pairs;
                    // A field paged by channel pair names its page, which the analog inputs wizard writes.
                    var pairedParam = new VirtualParameter<int>(originalParam is IPagedDeviceParameter ? paramName + "_page_" + pairs : paramName, uniqueNamePair, originalParam.Data, originalParam.Validator, originalParam.Widget);
                    this.InternalParameters.Add(pairedParam);
                }

                foreach (var paramName in sameAsAppMode)
                {
                    // Maps a channel index to its letter. Pair p uses the indexes 2p and 2p + 1.
                    var channelsPerDDC = new Dictionary<int, string>()
                                             {
                                                 { 0, "A" },
                                                 { 1, "B" },
                                                 { 2, "C" },
                                                 { 3, "D" }
                                             };

                    // For pair 0 the choices read Channel A and Channel B, and for pair 1 they
                    // read Channel C and Channel D, both stored as 0 and 1.
                    var enumValidator = new VirtualEnumerationValidator<int>(new[] 
                         { 
                             new EnumerationElement<int>("Channel " + channelsPerDDC[pairs * 2], 0),
                             new EnumerationElement<int>("Channel " + channelsPerDDC[1 + pairs * 2], 1)
                         });

                    var originalParam = this.Parameters.OfType<IDeviceParameter<int>>().First(p => p.UniqueId == paramName);
                    var uniqueNamePair = paramName + "_" + pairs;
                    // The copy keeps the original's current value but always uses the new
                    // enumeration and a combo box widget.
                    var pairedParam = new VirtualParameter<int>(paramName, uniqueNamePair, originalParam.Data, enumValidator, Widgets.ComboBox);
                    this.InternalParameters.Add(pairedParam);
                }
            }
        }
    }
}

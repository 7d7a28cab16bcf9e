/*
 * Builds the parameter model and capture pipeline for a JESD204B capture chip. Virtual parameters
 * such as Fs, Fout, NCO frequencies, NSR and VDR edge frequencies and per-DDC flags are derived
 * from register-map parameters through converter bindings. Register settings are forwarded into
 * the JESD204B sub-device, and four capture channels are set up whose conversion steps stamp
 * analyzer metadata onto each sample block. InitializeCaptureParameters runs all of this in a
 * fixed order, and CreateGlobalParameters must come first because it fills the chipAppMode,
 * chipDecimationRatio, fsParameter and foutParameter fields that later converters read.
 * CreateBinding takes targets first and sources second; the first converter delegate pushes source
 * values to targets, and an optional second one writes back. Bind copies global capture and JESD
 * settings from this chip to a second chip through a reflected generic method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reflection;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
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
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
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
    ///     A capture chip representing the AD6674.
    /// </summary>
    public sealed class AD6674CaptureChip : StandardCaptureChip, IBindableChip
    {
        /// <summary>
        /// Sample-rate parameter created in CreateGlobalParameters. Its validator limits it to 300
        /// MHz through 1.25 GHz, and the Fs/2, Fs/4 and Fs/8 parameters, Fout, the NCO frequency
        /// conversions and the analyzer metadata are all derived from it.
        /// </summary>
        private IDeviceParameter<decimal> fsParameter;
        /// <summary>
        /// Assigned in CreateGlobalParameters: chipAppMode and chipDecimationRatio are the register
        /// parameters with ids chip_app_mode and chip_dec_ratio, and speedGrade is a virtual
        /// parameter. Many converters read chipAppMode.Data directly rather than through their
        /// provider, so they see its current value.
        /// </summary>
        private IDeviceParameter<int> chipAppMode, chipDecimationRatio, speedGrade;

        /// <summary>
        /// Parameters whose current Data is copied into each block's metadata by
        /// StoreAddtionalSettings. The list is assigned at the end of NSR_VDR_BindingParameters and
        /// stays null until that step has run.
        /// </summary>
        private IEnumerable<IDeviceParameter> AdditionalAnalyzerParameters;

        /// <summary>
        /// JESD204B sub-device owned by this chip. Its JESD204BSettings are filled from register
        /// parameters in BindJesd204BParameters and are handed to all four capture channels.
        /// </summary>
        private readonly Jesd204BSubDevice jesd204BInterface;

        /// <summary>
        ///     Access to the JESD204B parameter collection, which are probably exposed across our API, control and UI.
        /// </summary>
        public IDeviceParameterCollection JesdParameters => Jesd204BInterface.Parameters;

        /// <summary>
        /// Output-rate parameter, equal to Fs divided by 2 to the power of the decimation ratio.
        /// The NSR and VDR edge frequencies and the global samplefreq setting are all computed from
        /// it.
        /// </summary>
        private VirtualParameter<decimal> foutParameter;
        /// <summary>
        /// Id prefix for virtual parameters. Lookups of the parameters created here prepend it to
        /// the id given at creation, so "Fout" is found as p + "Fout", and converters build target
        /// ids such as p + "nsr_left_freq_0" the same way. CreateCaptureChannels strips it again
        /// when binding channel settings to global ones.
        /// </summary>
        private string p = "virtual-parameter-";

        /// <summary>
        ///     Instantiates a new instance of the <see cref="AD6674CaptureChip" />.
        /// </summary>
        /// <param name="factory">A factory to instantiate analyzers.</param>
        public AD6674CaptureChip(IAnalyzerFactory factory) : base(factory, new RaldarenSpiRegisterController())
        {
            // Created once per chip and kept in a readonly field, so JesdParameters and
            // Jesd204BInterface always return this same instance.
            jesd204BInterface = new Jesd204BSubDevice {SubDeviceName = "Jesd204BInterface"};
            AddChild(Jesd204BInterface);
        }

        /// <summary>
        ///     JESD204B interface with access to capture settings and JESD link settings, which are probably exposed across our
        ///     API, control and UI.
        /// </summary>
        public Jesd204BSubDevice Jesd204BInterface => jesd204BInterface;

        /// <summary>
        ///     Re-establishes all bindings.
        /// </summary>
        public void RefreshBindings()
        {
            InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        ///     Binds this chip with another chip.
        /// </summary>
        /// <param name="other">The other captureChip to bind.</param>
        public void Bind(ChipBase other)
        {
            // Bindings on the other chip stay switched off while the new links are wired, and are
            // switched back on in finally even when the reflected call throws.
            try
            {
                other.DisableBindings();

                // find and collect all matching parameters, which are the parameters defined within this Capture Chip
                // We are only looking at these two because the change of one of these parameter types can result
                // in a different value for the other parameters.
                foreach (var par in GlobalCaptureSettings.Concat(Jesd204BInterface.JESD204BSettings)
                    .Select(p => new {Parameter = p, p.UniqueId}))
                {
                    // Only parameters whose UniqueId also exists on the other chip are linked; ids
                    // missing there are skipped without error. For each match, the value flows
                    // from this chip's parameter to the other chip's parameter.
                    if (other.Parameters.TryGetParameter(par.UniqueId, out var otherpar))
                    {
                        // Call generic function to handle typed parameter binds
                        var genericMethod = GetType().GetMethod("BindParameters", BindingFlags.Instance | BindingFlags.NonPublic);
                        // BindParameters is private and generic, so it is fetched by reflection
                        // and closed over the parameter's runtime DataType. MakeGenericMethod
                        // throws ArgumentException if that type does not satisfy the IEquatable
                        // constraint.
                        var unbound = genericMethod.MakeGenericMethod(par.Parameter.DataType);
                        // Because the call goes through MethodInfo.Invoke, exceptions thrown
                        // inside BindParameters arrive wrapped in a TargetInvocationException.
                        unbound.Invoke(this, new object[] {par.Parameter, otherpar, other});
                    }
                }
            }
            finally
            {
                other.EnableBindings();
            }
        }

        /// <summary>
        ///     Initializes the <see cref="StandardCaptureParameters" />.
        ///     and maps the channels of this chip to each <see cref="StandardDemultiplexerOutputChannel" />.
        /// </summary>
        protected override void InitializeCaptureParameters()
        {
            // Must run first: it assigns chipAppMode, chipDecimationRatio, fsParameter and
            // foutParameter. NSR_VDR_BindingParameters, BindStandardCaptureParameters and the
            // metadata converters read these fields without null checks.
            CreateGlobalParameters();

            GlobalCaptureParameters();
            NSR_VDR_BindingParameters();
            // Adds the prefixed SampleCount and captureEncoding parameters, to which the global
            // samplecount and encoding settings are bound.
            CreateAnalyzerParameters();
            BindStandardCaptureParameters();
            // JESD settings are filled from register parameters here; the capture channels created
            // below receive this same JESD204BSettings collection.
            BindJesd204BParameters();

            // Both lookups inside use First, so an IAnalysisNode child carrying an
            // IAnalysisSettingsSubDevice child must exist by this point; otherwise an exception is
            // thrown.
            BindAnalysisSettings();
            FPGAJESDLinkStatusParameter();
            //
            // Create our multichannel deserializer that determines channels, sample ordering and
            // creates a capture call that fetches data for each logical channel.
            //
            Jesd204BDeviceDataSource[] channelSettings = CreateCaptureChannels();


            // Hands the four data sources, with indexes 0 to 3, to the base class as this chip's
            // channels.
            InitializeChannels(channelSettings);

            // Update Sample Count Parameter to switch between BRAM and SDRAM
            var useStreaming = ChannelConfiguration["UseStreaming"];
            var updateMode = GlobalCaptureSettings["updatemode"];
            // Sample count decides the memory path. Above 2^20 (1,048,576) samples, streaming is
            // turned on and the update mode switches to Append; at or below it, streaming is off
            // and the mode is Refresh. For example, 2,097,152 samples gives streaming with Append,
            // while the default 65,536 gives Refresh. The reverse delegate is empty, so editing
            // either target never changes the sample count.
            InternalParameterBindings.CreateBinding(new IDeviceParameter[] {updateMode, useStreaming}, GlobalCaptureSettings["samplecount"],
                new ActionConverter((s, t) =>
                {
                    // Math.Pow returns a double, which is cast to BigInteger for the comparison;
                    // 2^20 is exactly representable, so the threshold is exact.
                    if (s.GetFirst<BigInteger>() > (BigInteger) Math.Pow(2, 20))
                    {
                        t.SetData(useStreaming.UniqueId, true);
                        t.SetData(updateMode.UniqueId, (int) CaptureUpdateMode.Append);
                    }
                    else
                    {
                        t.SetData(useStreaming.UniqueId, false);
                        t.SetData(updateMode.UniqueId, (int) CaptureUpdateMode.Refresh);
                    }
                },
                (t, s) =>
                {
                     //Do Nothing
                }));

            // The demultiplexer is created for this chip and must exist before the capture
            // controller below is constructed around it.
            var captureSampleProcessor = new StandardMultiChannelDemuxer(this);

            //
            // Create and initialize our data capture controller. This controller is responsible for converting the
            // parallel nature of data capture from A & B into something that is serial.
            //
            var captureControllerEnd = new HadDataCaptureController(this, captureSampleProcessor);
            // Registering the controller is the final step, after the channels and all bindings
            // are in place.
            InitializeCaptureController(captureControllerEnd);
        }

        /// <summary>
        /// Builds the derived frequency, mode and per-DDC parameters. Its lookups use First, so a
        /// register map lacking chip_app_mode, chip_dec_ratio or a parameter named "Clock divider"
        /// throws InvalidOperationException and stops initialization.
        /// </summary>
        private void CreateGlobalParameters()
        {
            chipAppMode = Parameters.OfType<IDeviceParameter<int>>().First(p => p.UniqueId == "chip_app_mode");
            chipDecimationRatio = Parameters.OfType<IDeviceParameter<int>>().First(p => p.UniqueId == "chip_dec_ratio");
            // Choice list for the full-bandwidth M setting: one or two virtual converters, shown
            // as radio buttons, with 2 as the default.
            var jsSelectValidator = new VirtualEnumerationValidator<int>(
                new[]
                {
                    new EnumerationElement<int>("1 virtual converter", 1),
                    new EnumerationElement<int>("2 virtual converters", 2)
                }
            );
            InternalParameters.Add(new VirtualParameter<int>("M Converter (FullBandwidth)", "jtx_quick_cfg_M_FullBW", 2,
                jsSelectValidator, Widgets.RadioButton));
            speedGrade = new VirtualParameter<int>("speedGrade", "speedGrade", 0);
            InternalParameters.Add(speedGrade);
            // Fs starts at 0 and is then overwritten by the clock binding below, which derives it
            // from Clock Input and the clock divider.
            fsParameter = new VirtualParameter<decimal>("Fs", "Fs", 0M, new ActionValidator<decimal>(SampleFreq_Validator));
            InternalParameters.Add(fsParameter);

            var fsDiv2Parameter = InternalParameters.Add(new VirtualParameter<decimal>("Fs/2", "Fs/2", 0));
            var fsDiv4Parameter = InternalParameters.Add(new VirtualParameter<decimal>("Fs/4", "Fs/4", 0));
            var fsDiv8Parameter = InternalParameters.Add(new VirtualParameter<decimal>("Fs/8", "Fs/8", 0));

            // Create binding directly between computed Fs/N parameters and Fs
            InternalParameterBindings.CreateBinding(
                fsDiv2Parameter,
                fsParameter,
                new ActionConverter((source, target) =>
                    {
                        // In each of these three bindings the Fs/N parameter is the target and Fs
                        // the source, so they only follow Fs. For Fs = 1,000,000,000 they give
                        // 500,000,000, 250,000,000 and 125,000,000. No reverse delegate is
                        // supplied.
                        target.SetFirst(source.GetFirst<decimal>() / 2.0M);
                    }
                )
            );
            InternalParameterBindings.CreateBinding(
                fsDiv4Parameter,
                fsParameter,
                new ActionConverter((source, target) =>
                {
                    target.SetFirst(source.GetFirst<decimal>() / 4.0M);
                }
                )
                );
            InternalParameterBindings.CreateBinding(
                fsDiv8Parameter,
                fsParameter,
                new ActionConverter((source, target) =>
                {
                    target.SetFirst(source.GetFirst<decimal>() / 8.0M);
                }
                )
                );

            //find the clkDiv parameter in the memory maps
            var clkDiv = Parameters.First(p => p.Name == "Clock divider") as IDeviceParameter<int>;

            // create a new input rate parameter (ADC interface) & bind it to Fs & from the clkDiv Parameter.
            var clk = InternalParameters.Add(new VirtualParameter<decimal>("Clock Input", "ClockInput", 1000000000,
                new ActionValidator<decimal>(Clkin_Validator)));

            // Fs is Clock Input divided by a factor chosen from the clock divider register. A
            // value of 0 gives 1, 1 gives 2, 3 gives 4, and any other value, 2 included, gives 8.
            // With the default 1,000,000,000 input and a divider of 1, Fs becomes 500,000,000.
            InternalParameterBindings.CreateBinding(fsParameter, new IDeviceParameter[] {clk, clkDiv}, new ActionConverter((source, target) =>
            {
                var divisor = clkDiv.Data == 0 ? 1 : clkDiv.Data == 1 ? 2 : clkDiv.Data == 3 ? 4 : 8;
                target.SetFirst(clk.Data / divisor);
            }));

            foutParameter = new VirtualParameter<decimal>("Fout", "Fout", 0.0M);
            InternalParameters.Add(foutParameter);
            // Fout = Fs / 2^ratio, where ratio is the chip_dec_ratio register value; for example,
            // Fs = 1,000,000,000 with ratio 3 gives 125,000,000. The converter reads fsParameter
            // and chipDecimationRatio through the fields, not through the provider.
            InternalParameterBindings.CreateBinding(foutParameter, new IDeviceParameter[] {fsParameter, chipDecimationRatio},
                new ActionConverter((source, target) =>
                {
                    var decFactor = (decimal) Math.Pow(2, chipDecimationRatio.Data);

                    target.SetFirst(fsParameter.Data / decFactor);
                }));

            //Create the virtual parameters manually
            InternalParameters.Add(new VirtualParameter<decimal>("LaneLineRate", "LaneLineRate", 0,
                new VirtualRangeValidator<decimal>(3125000000, 12500000000, 1.0M)));

            InternalParameters.Add(new VirtualParameter<decimal>("RefClock", "RefClock", decimal.Zero));

            // PLL Locked mirrors register 0x56F. It is true only when the whole register value
            // equals 0x80, so any additional bit set makes it false.
            var pllLocked = new VirtualParameter<bool>("PLL Locked", "PLL Locked", false);
            InternalParameters.Add(pllLocked);
            // Searches every register map for the first register at that address; First throws if
            // no register has it.
            var index = new RegisterDeviceParameter(MemoryMap.RegisterMaps.SelectMany(rm => rm.Registers).First(r => r.Address == 0x56F));

            InternalParameterBindings.CreateBinding(pllLocked, index, new ActionConverter((source, target) =>
            {
                var locked = source.GetFirst<BigInteger>() == 0x80;
                target.SetFirst(locked);
            }));

            // Read-only view of the application mode: true exactly when chip_app_mode is 0, and
            // false for every other mode.
            var operatingMode = InternalParameters.Add(new VirtualParameter<bool>("FullBandwidthMode (readonly)", "FullBandwidthMode", false, new VirtualEnumerationValidator<bool>(new[]
            {
                new EnumerationElement<bool>("On", true),
                new EnumerationElement<bool>("Off", false)
            }), Widgets.RadioButton));

            InternalParameterBindings.CreateBinding(operatingMode, chipAppMode,
                new ActionConverter((source, target) =>
                {
                    target.SetFirst(source.GetFirst<int>() == 0 ? true : false);
                }
                )
                );

            InternalParameters.Add(new VirtualParameter<decimal>("BandwidthPerDDC", "BandwidthPerDDC", decimal.Zero));

            //Find the chip_i_only parameter
            var chipIOnly = Parameters.First(p => p.UniqueId == "chip_i_only") as IDeviceParameter<int>;

            //Gather up the four DDC parameters
            var c2EnableIds = @"ddc_0_c2r_en,ddc_1_c2r_en,ddc_2_c2r_en,ddc_3_c2r_en".Split(',');
            // Collects the c2r enable parameters by case-insensitive id and sorts them by
            // lower-cased id, so element i belongs to DDC i. The array is shorter if any id is
            // missing.
            var c2Selectors = Parameters.Where(p => c2EnableIds.Contains(p.UniqueId, StringComparer.OrdinalIgnoreCase))
                .OfType<IDeviceParameter<int>>()
                .OrderBy(p => p.UniqueId.ToLower()).ToArray();

            //Create a binding between each c2r_en and chip_i_only and chipAppMode.

            InternalParameterBindings.CreateBinding(chipIOnly, c2Selectors.Concat(new IDeviceParameter[] {chipAppMode}),
                new ActionConverter((source, target) =>
                    {
                        // Sets how many c2r flags count: mode 0 gives 0, 1 gives 1, 2 gives 2, and
                        // any other mode gives 4. chip_i_only becomes 1 only when every counted
                        // flag equals 1, otherwise 0, and in mode 0 it is left unchanged. For
                        // example, mode 2 with ddc_0_c2r_en = 1 and ddc_1_c2r_en = 0 sets
                        // chip_i_only to 0.
                        var numDDCActive = chipAppMode.Data == 0 ? 0 : (chipAppMode.Data == 1 ? 1 : (chipAppMode.Data == 2 ? 2 : 4));
                        var activeSelector = c2Selectors.Take(numDDCActive); //contains only active selectors
                        var ddcSelectors = activeSelector.Take(numDDCActive); //contains active complex-2-real selectors

                        var complex =  numDDCActive > 0 && ddcSelectors.All(s => s.Data == 1 );

                        if (numDDCActive > 0)
                        {
                            // Written directly through chipIOnly.Data rather than through the
                            // target consumer.
                            chipIOnly.Data = complex ? 1 : 0;
                        }
                    }
                )
                );

            InternalParameters.Add(new VirtualParameter<decimal>("ddc_0_bandwidth", "ddc_0_bandwidth", 0));
            InternalParameters.Add(new VirtualParameter<decimal>("ddc_1_bandwidth", "ddc_1_bandwidth", 0));
            InternalParameters.Add(new VirtualParameter<decimal>("ddc_2_bandwidth", "ddc_2_bandwidth", 0));
            InternalParameters.Add(new VirtualParameter<decimal>("ddc_3_bandwidth", "ddc_3_bandwidth", 0));

            // Each DDC gets an NCO frequency parameter tied to its ddc_N_phase_inc register on a
            // 4096 scale: frequency = word × Fs / 4096.
            int nDDCs = 4;
            var ftwScale = 4096.0M;
            for (int ch = 0; ch < nDDCs; ch++)
            {
                var nco = new VirtualParameter<decimal>($"DDC {ch} NCO Frequency",
                    $"ddc_{ch}_nco_freq",
                    decimal.Zero);

                InternalParameters.Add(nco);

                // If the register is absent, the out variable is null and the NCO parameter stays
                // unbound at 0.
                MemoryMap.Parameters.TryGetParameter($"ddc_{ch}_phase_inc", out var register);

                if (register != null)
                {
                    InternalParameterBindings.CreateBinding(
                        nco,
                        new IDeviceParameter[] {register, fsParameter},
                        new ActionConverter((provider, consumer) =>
                            {
                                // Register-to-frequency direction: for example, word 1024 with Fs
                                // = 1,000,000,000 gives 250,000,000.
                                var Fs = fsParameter.Data;
                                var ncoFreq = (decimal)provider.GetFirst<BigInteger>() * Fs / ftwScale;

                                consumer.SetFirst(ncoFreq);
                            },
                            (provider, consumer) =>
                            {
                                // Frequency-to-register direction: the requested frequency is
                                // reduced modulo Fs, scaled to the 4096 range and rounded half
                                // away from zero. Writing 1,250,000,000 at Fs = 1,000,000,000
                                // aliases to 250,000,000 and stores 1024. Decimal % keeps the
                                // dividend's sign, so −250,000,000 stores −1024. While Fs is 0 or
                                // negative, the stored word is 0.
                                var ncoFreqAlias = 0.0M;

                                var Fs = fsParameter.Data;
                                var writeFreq = provider.GetFirst<decimal>();
                                if (Fs > 0)
                                    ncoFreqAlias = Math.Round((writeFreq % Fs) / Fs * ftwScale, MidpointRounding.AwayFromZero);
                                
                                consumer.SetFirst((BigInteger) ncoFreqAlias);
                            }
                        )
                    );
                }
            }

            // Each DDC flag is bound one way to chipAppMode: DDC 0 is true for mode > 0, DDC 1 for
            // mode >= 2, and DDC 2 and 3 both for mode >= 3 through the switch default. Mode 2
            // therefore makes DDC 0 and 1 true and DDC 2 and 3 false.
            for (int ch = 0; ch <= 3; ch++)
            {
                var ddcPowerDownPar = $"ChipOperatingModeDDC{ch}powerdown";

                var onOff = InternalParameters.Add(new VirtualParameter<bool>(ddcPowerDownPar, ddcPowerDownPar,
                    false));

                var condition = ch switch
                {
                    0 => new ActionConverter(
                        (source, target) =>
                        {
                            target.SetFirst(source.GetFirst<int>() > 0); //Ternary term for single active channel
                        }
                    ),
                    1 => new ActionConverter(
                        (source, target) =>
                        {
                            target.SetFirst(
                                source.GetFirst<int>() >= 2); //Ternary term for two or more active channels
                        }
                    ),
                    _ => new ActionConverter(
                        (source, target) => { target.SetFirst(source.GetFirst<int>() >= 3); }
                    )
                };

                InternalParameterBindings.CreateBinding(
                    onOff,
                    chipAppMode,
                    condition
                );

                //find corresponding complex to real parameters in the memory map, and when found create a binding for visually enabling them
                var par = EnableHierarchy.AddEnable(null, onOff, false);

                if (MemoryMap.Parameters.TryGetParameter($"ddc_{ch}_c2r_en", out var register))
                {
                    EnableHierarchy.AddEnable(par, register, false);
                }
            }
        }

        /// <summary>
        /// Default global capture settings: 65,536 samples of 16-bit two's-complement data stored
        /// in 2 bytes, with the Refresh update mode. This sample count lies below the 2^20
        /// streaming threshold applied in InitializeCaptureParameters.
        /// </summary>
        private void GlobalCaptureParameters()
        {
            GlobalCaptureSettings.SetDefaultValue("samplecount", 65536);
            GlobalCaptureSettings.SetDefaultValue("bytespersample", 2);
            GlobalCaptureSettings.SetDefaultValue("resolution", 16);
            GlobalCaptureSettings.SetDefaultValue("updatemode", CaptureUpdateMode.Refresh);
            GlobalCaptureSettings.SetDefaultValue("displayunits", Units.Codes);
            GlobalCaptureSettings.SetDefaultValue("displayscale", 0.1);
            GlobalCaptureSettings.SetDefaultValue("encoding", BinaryNumberFormat.TwosComplement);
            GlobalCaptureSettings.SetDefaultValue("bitoffset", 0);
            // With UseGlobalCaptureParameters false, the per-channel settings are linked to the
            // global ones explicitly, one by one, in CreateCaptureChannels.
            ChannelConfiguration.UseGlobalCaptureParameters = false;
            ChannelConfiguration.AutoSequence = true;
            ChannelConfiguration.Interleaved = true;
            ChannelConfiguration.UseParallelCapture = true;
        }

        /// <summary>
        /// Creates the DDC selector and the NSR and VDR tuning-word and edge-frequency parameters,
        /// and binds the tuning words both ways to paged registers. It ends by fixing the list of
        /// parameters that are copied into analyzer metadata.
        /// </summary>
        private void NSR_VDR_BindingParameters()
        {
            var ddcSelectValidator = new VirtualEnumerationValidator<int>(
                new[]
                {
                    new EnumerationElement<int>("DDC 0", 0),
                    new EnumerationElement<int>("DDC 1", 1),
                    new EnumerationElement<int>("DDC 2", 2),
                    new EnumerationElement<int>("DDC 3", 3),
                    new EnumerationElement<int>("RESERVED", 4)
                });

            IDeviceParameter ddc_sel = InternalParameters.Add(new VirtualParameter<int>("DDC Select", "ddc_select", 0,
                ddcSelectValidator, Widgets.RadioButton));

            //Create a virtual parameter that controls the visibility of the NSR and VDR for DDC 0.

            IDeviceParameter nsr_ddc_visible = InternalParameters.Add(new VirtualParameter<bool>("DDC Visible", "ddc_visible",
                false));

            InternalParameterBindings.CreateBinding(new IDeviceParameter[] {ddc_sel, nsr_ddc_visible}, chipAppMode,
                new ActionConverter((source, target) =>
                {
                    var desiredChipAppMode = source.GetFirst<int>();
                    
                    // Modes 7 and 8 hide the NSR/VDR controls and select index 4, the reserved
                    // entry. Every other mode shows them and selects DDC 0. Each value is set on
                    // its own target by unique id.
                    if (desiredChipAppMode == 7 ||
                        desiredChipAppMode == 8)
                    {
                        target.SetData(nsr_ddc_visible.UniqueId, false);
                        target.SetData(ddc_sel.UniqueId, 4);
                    }
                    else
                    {
                        target.SetData(nsr_ddc_visible.UniqueId, true);
                        target.SetData(ddc_sel.UniqueId, 0);
                    }
                }
               )
            );

            IDeviceParameter ddc_nsr_left = InternalParameters.Add(new VirtualParameter<decimal>(
                "NSR Left Frequency ChannelA", "nsr_left_freq_0", 0));
            IDeviceParameter ddc_nsr_center = InternalParameters.Add(new VirtualParameter<decimal>(
                "NSR Center Frequency ChannelA", "nsr_center_freq_0", 0));
            IDeviceParameter ddc_nsr_right = InternalParameters.Add(new VirtualParameter<decimal>(
                "NSR Right Frequency ChannelA", "nsr_right_freq_0", 0));
            IDeviceParameter ddc_nsr_left1 = InternalParameters.Add(new VirtualParameter<decimal>(
                "NSR Left Frequency ChannelB", "nsr_left_freq_1", 0));
            IDeviceParameter ddc_nsr_center1 = InternalParameters.Add(new VirtualParameter<decimal>(
                "NSR Center Frequency ChannelB", "nsr_center_freq_1", 0));
            IDeviceParameter ddc_nsr_right1 = InternalParameters.Add(new VirtualParameter<decimal>(
                "NSR Right Frequency ChannelB", "nsr_right_freq_1", 0));
            var nsr_tw0 = InternalParameters.Add(new VirtualParameter<byte>("NSR Tuning Word Channel A",
                "nsr_tw_0", 0, new ActionValidator<byte>(NSR_TW0_Validator), Widgets.NumericUpDown));
            var nsr_tw1 = InternalParameters.Add(new VirtualParameter<byte>("NSR Tuning Word Channel B",
                "nsr_tw_1", 0, new ActionValidator<byte>(NSR_TW1_Validator), Widgets.NumericUpDown));

            // Paged register parameters with one wrapper per channel; throughout this method,
            // Wrappers[0] serves channel A and Wrappers[1] serves channel B.
            IPagedDeviceParameter ddc_dec2_enable = (IPagedDeviceParameter) Parameters.FirstOrDefault(x => x.UniqueId == "nsr_dec2_en");
            IPagedDeviceParameter nsr_bw = (IPagedDeviceParameter) Parameters.FirstOrDefault(x => x.UniqueId == "nsr_bw_mode");
            IPagedDeviceParameter nsr_tw = (IPagedDeviceParameter) Parameters.FirstOrDefault(x => x.UniqueId == "nsr_tune_freq");

            // Keeps tuning word A equal in both directions: the forward delegate copies the
            // virtual nsr_tw_0 into register page 0, and the reverse delegate copies the register
            // value back.
            InternalParameterBindings.CreateBinding(nsr_tw.Wrappers[0], nsr_tw0, new ActionConverter(
                (source, target) =>
                {
                    target.SetFirst(source.GetFirst<byte>());
                },
                (source, target) =>
                {
                    target.SetFirst(source.GetFirst<byte>());
                }));

            // Same two-way byte copy for channel B, between nsr_tw_1 and page 1.
            InternalParameterBindings.CreateBinding(nsr_tw.Wrappers[1], nsr_tw1, new ActionConverter(
                (source, target) =>
                {
                    target.SetFirst(source.GetFirst<byte>());
                },
                (source, target) =>
                {
                    target.SetFirst(source.GetFirst<byte>());
                }));

            // Computes all six NSR edges for both channels from Fout and the paged tuning-word and
            // bandwidth-mode registers; targets are addressed by prefixed id plus channel index.
            InternalParameterBindings.CreateBinding(
	            new IDeviceParameter[] {ddc_nsr_left, ddc_nsr_center, ddc_nsr_right, ddc_nsr_left1, ddc_nsr_center1, ddc_nsr_right1},
	            new IDeviceParameter[] {foutParameter, ddc_dec2_enable.Wrappers[0], ddc_dec2_enable.Wrappers[1], nsr_bw.Wrappers[0], nsr_bw.Wrappers[1], nsr_tw.Wrappers[0], nsr_tw.Wrappers[1]},
	            new ActionConverter((source, target) =>
	            {
		            for (var i = 0; i <= 1; i++)
		            {
			            var Fout = foutParameter.Data;
			            var TW = (byte)nsr_tw.Wrappers[i].Data;
			            var nsr_bandwidth = (int) nsr_bw.Wrappers[i].Data;

			            // Per channel, left = Fout × 0.005 × TW. With bandwidth mode 1, center and
			            // right sit 0.14 and 0.28 × Fout above left; with any other mode they sit
			            // 0.105 and 0.21 × Fout above it. Example: Fout = 100,000,000, TW = 10 and
			            // mode 0 give 5,000,000, 15,500,000 and 26,000,000.
			            var f_left = (Fout * (5E-3M) * (TW));
			            var f_center = (decimal.One == nsr_bandwidth) ? f_left + ((14E-2M)) * Fout : f_left + ((105E-3M) * Fout);
			            var f_right = (decimal.One == nsr_bandwidth) ? f_left + ((28E-2M)) * Fout : f_left + ((21E-2M) * Fout);

			            // These ids must match the prefixed ids of the parameters created above,
			            // so renaming one of those parameters means changing these strings too.
			            target.SetData($"{this.p}nsr_left_freq_{i}", f_left);
			            target.SetData($"{this.p}nsr_center_freq_{i}", f_center);
			            target.SetData($"{this.p}nsr_right_freq_{i}", f_right);
		            }
	            }));

            var vdr_ddc_left = InternalParameters.Add(new VirtualParameter<decimal>("VDR Left Frequency ChannelA",
                "vdr_left_freq_0", 0));
            var vdr_ddc_center = InternalParameters.Add(new VirtualParameter<decimal>(
                "VDR Center Frequency ChannelA", "vdr_center_freq_0", 0));
            var vdr_ddc_right = InternalParameters.Add(new VirtualParameter<decimal>(
                "VDR Right Frequency ChannelA", "vdr_right_freq_0", 0));
            var vdr_ddc_left1 = InternalParameters.Add(new VirtualParameter<decimal>(
                "VDR Left Frequency ChannelB", "vdr_left_freq_1", 0));
            var vdr_ddc_center1 = InternalParameters.Add(new VirtualParameter<decimal>(
                "VDR Center Frequency ChannelB", "vdr_center_freq_1", 0));
            var vdr_ddc_right1 = InternalParameters.Add(new VirtualParameter<decimal>(
                "VDR Right Frequency ChannelB", "vdr_right_freq_1", 0));

            // Both VDR tuning words share one validator, whose range depends on vdr_complex_en
            // rather than on the channel.
            var vdr_tw0 = InternalParameters.Add(new VirtualParameter<byte>("VDR Tuning Word Channel A", "vdr_tw_0", 0,
                new ActionValidator<byte>(VDR_TW_Validator), Widgets.NumericUpDown));
            var vdr_tw1 = InternalParameters.Add(new VirtualParameter<byte>("VDR Tuning Word Channel B", "vdr_tw_1", 0,
                new ActionValidator<byte>(VDR_TW_Validator), Widgets.NumericUpDown));

            // Looked up with FirstOrDefault and left as untyped IDeviceParameter; the converters
            // below cast their Data to int.
            var vdr_wideband = Parameters.FirstOrDefault(x => x.UniqueId == "vdr_sel_wideband");
            var vdr_complex = Parameters.FirstOrDefault(x => x.UniqueId == "vdr_complex_en");

            IPagedDeviceParameter vdr_tw = (IPagedDeviceParameter) Parameters.FirstOrDefault(
                x => x.UniqueId == "vdr_freq");

            // Two-way byte copy between the virtual VDR tuning word A and register page 0; the
            // next binding does the same for channel B and page 1.
            InternalParameterBindings.CreateBinding(vdr_tw.Wrappers[0], vdr_tw0, new ActionConverter(
                (source, target) =>
                {
                    target.SetFirst(source.GetFirst<byte>());
                },
                (source, target) =>
                {
                    target.SetFirst(source.GetFirst<byte>());
                }));

            InternalParameterBindings.CreateBinding(vdr_tw.Wrappers[1], vdr_tw1, new ActionConverter(
                (source, target) =>
                {
                    target.SetFirst(source.GetFirst<byte>());
                },
                (source, target) =>
                {
                    target.SetFirst(source.GetFirst<byte>());
                }));

            // Guard binding that writes nothing to vdr_wideband. It only throws ArgumentException
            // when vdr_complex_en is 0 while vdr_sel_wideband is 1, and every other combination
            // passes without effect.
            InternalParameterBindings.CreateBinding(
                vdr_wideband,
                new IDeviceParameter[] {vdr_wideband, vdr_complex},
                new ActionConverter( (source, target) =>
                {
                    var complexMode = (int) vdr_complex.Data;
                    var desiredBandwidth = (int) vdr_wideband.Data;
                    

                    // real mode has no 43% bandwidth mode
                    if (0 == complexMode && 1 == desiredBandwidth)
                    {
                        var message = @"No 43% BW mode for Dual Real Mode.";
                        throw new ArgumentException(message);
                    }

                }            
                )
            );


            // Computes the six VDR edges for both channels from Fout, the wideband selector and
            // each channel's tuning-word page.
            InternalParameterBindings.CreateBinding(
	            new IDeviceParameter[] {vdr_ddc_left, vdr_ddc_center, vdr_ddc_right, vdr_ddc_left1,  vdr_ddc_center1, vdr_ddc_right1},
	            new IDeviceParameter[] {foutParameter, vdr_complex, vdr_wideband,  vdr_tw.Wrappers[0], vdr_tw.Wrappers[1]},
	            new ActionConverter((source, target) =>
	            {
		            for (var i = 0; i <= 1; i++)
		            {
			            var Fout = foutParameter.Data;
			            var TW = (byte)vdr_tw.Wrappers[i].Data;
			            var complexMode = (int) vdr_complex.Data;
			            var desiredBandwidth = (int) vdr_wideband.Data;

						// Center = 0.0625 × TW × Fout. Selector 0 puts left and right 0.00125 ×
						// Fout on either side of it; any other selector puts them about 0.2154 ×
						// Fout on either side. Example: Fout = 100,000,000, TW = 4 and selector 0
						// give 24,875,000, 25,000,000 and 25,125,000.
						var f_left = (desiredBandwidth == 0)
							? ((-1.25E-3M) + (625E-4M) * (TW)) * Fout
							: ((-0.215384615384615M) + (625E-4M) * TW) * Fout;

						var f_center = (625E-4M) * (TW) * Fout;

						var f_right = (desiredBandwidth == 0)
							? ((1.25E-3M) + (625E-4M) * (TW)) * Fout
							: ((0.215384615384615M) + (625E-4M) * (TW)) * Fout;

						target.SetData($"{this.p}vdr_left_freq_{i}", f_left);
			            target.SetData($"{this.p}vdr_center_freq_{i}", f_center);
			            target.SetData($"{this.p}vdr_right_freq_{i}", f_right);
		            }
	            }));

            // Refreshes the bindings once, so the parameters created so far hold values derived
            // from the current registers before the metadata list below is fixed.
            InternalParameterBindings.RefreshBindings();
            // The list holds parameter references, so StoreAddtionalSettings reads each
            // parameter's value at conversion time rather than the value present now.
            AdditionalAnalyzerParameters = new[]
            {
                chipAppMode, nsr_bw.Wrappers[0], nsr_bw.Wrappers[1],
                ddc_nsr_left, ddc_nsr_center, ddc_nsr_right, ddc_nsr_left1, ddc_nsr_center1, ddc_nsr_right1,
                vdr_ddc_left, vdr_ddc_center, vdr_ddc_right, vdr_ddc_left1, vdr_ddc_center1, vdr_ddc_right1,
                vdr_wideband
            };
        }

        /// <summary>
        ///     Creates the four capture channels and their conversion steps.
        /// </summary>
        /// <returns></returns>
        private Jesd204BDeviceDataSource[] CreateCaptureChannels()
        {
            // All channels use the same meta information, which is what's used to describe the samples that arrive from the deserializer below.
            // In a more advanced capture chip with decimation, filtering, FFT, etc there will likely be more than one type of
            // metainformation describing the channels iq or fft samples that are available for capture.
            var sharedMetaInfo = new DataMetaInformation { };

            // The four sources share one metadata object and one JESD settings collection, and the
            // integers 0 to 3 distinguish them. AddRaldaren6674MetaInfo indexes four-element
            // arrays with meta.SourceId, which therefore has to stay within 0 to 3.
            var ddc0 = new Jesd204BDeviceDataSource(this, sharedMetaInfo, 0, Jesd204BInterface.JESD204BSettings, "Channel A");
            var ddc1 = new Jesd204BDeviceDataSource(this, sharedMetaInfo, 1, Jesd204BInterface.JESD204BSettings, "Channel B");
            var ddc2 = new Jesd204BDeviceDataSource(this, sharedMetaInfo, 2, Jesd204BInterface.JESD204BSettings, "Channel C");
            var ddc3 = new Jesd204BDeviceDataSource(this, sharedMetaInfo, 3, Jesd204BInterface.JESD204BSettings, "Channel D");

            Jesd204BDeviceDataSource[] channelSettings = { ddc0, ddc1, ddc2, ddc3, };

            // A single SampleConverter wrapping AddRaldaren6674MetaInfo is shared by all four
            // channels.
            var sampleConverter = new SampleConverter(AddRaldaren6674MetaInfo);

            foreach (var channelData in channelSettings)
            {
                // Steps run in the order they are added: the additional analyzer settings are
                // stored first, then the DDC metadata is added. Both steps pass the samples
                // through unchanged.
                channelData.AddConversionStep(new SampleConverter(StoreAddtionalSettings),
                    "Store additional settings in meta info for use in analyzers.");
                channelData.AddConversionStep(sampleConverter, "Adds parameters needed for DDC analysis to meta-data information");

                // Every global setting except iscomplex and isenabled is bound per channel, using
                // its id with the p prefix removed; those two are not bound here.
                var parametersToBind = GlobalCaptureSettings.
                    Where(p => p.UniqueId.Contains("iscomplex") == false && p.UniqueId.Contains("isenabled") == false);

                foreach (var par in parametersToBind)
                {
                    channelData.CaptureSettings.BindToGlobal(this, InternalParameterBindings, par.UniqueId.Replace(p, string.Empty));
                }
            }

            return channelSettings;
        }

        /// <summary>
        /// Creates the capture parameters for sample count, encoding, external trigger, REFCLK
        /// source and memory select, and binds the first two to global settings.
        /// </summary>
        private void CreateAnalyzerParameters()
        {
            // The allowed sample counts are the 33 powers of two from 2 up to 2^33; long is used
            // because 2^33 exceeds the range of int.
            var maxSamples = (long) Math.Pow(2, 33);
            var values = new List<EnumerationElement<BigInteger>>();
            for (long i = 2; i <= maxSamples; i *= 2)
            {
                values.Add(new EnumerationElement<BigInteger>(i.ToString(), i));
            }

            var sampleCountValidator = new VirtualEnumerationValidator<BigInteger>(values);
            InternalParameters.Add(new VirtualParameter<BigInteger>("Sample Count", "SampleCount", 65536, sampleCountValidator,
                Widgets.RadioButton));
            // Global samplecount is the target and the prefixed SampleCount the source. The chosen
            // count therefore flows into the capture settings, and from there, through the binding
            // in InitializeCaptureParameters, into the streaming decision.
            InternalParameterBindings.CreateBinding(GlobalCaptureSettings["samplecount"], Parameters[p + "SampleCount"],
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        consumer.SetFirst(provider.GetData<BigInteger>(p + "SampleCount"));
                    }));


            var eValidator = new VirtualEnumerationValidator<int>(
                new[]
                {
                    new EnumerationElement<int>("Two's Complement", (int) BinaryNumberFormat.TwosComplement),
                    new EnumerationElement<int>("Offset Binary", (int) BinaryNumberFormat.OffsetBinary)
                });
            InternalParameters.Add(new VirtualParameter<int>("Encoding", "captureEncoding",
                (int) BinaryNumberFormat.TwosComplement, eValidator, Widgets.RadioButton));
            // Copies captureEncoding into the global encoding setting; both ids are written as
            // literals that spell out the p prefix.
            InternalParameterBindings.CreateBinding(GlobalCaptureSettings["encoding"], Parameters[p + "captureEncoding"],
                new ActionConverter(
                    (provider, consumer) =>
                    {
                        var encoding = provider.GetData<int>("virtual-parameter-captureEncoding");
                        consumer.SetData("virtual-parameter-encoding", encoding);
                    }));

            InternalParameters.Add(new VirtualParameter<bool>("External Trigger", "ExternalTrigger", false,
                Widgets.Button));

            // Only the values 0 and 2 are offered for the REFCLK source, and the parameter
            // defaults to 0.
            var trigSourceValidator = new VirtualEnumerationValidator<int>(
                new[]
                {
                    new EnumerationElement<int>("From Evaluation Board (J804)", 0),
                    new EnumerationElement<int>("From ADS7-V2 (J3)", 2)
                }
            );
            InternalParameters.Add(new VirtualParameter<int>("REFCLK Source", "REFCLKSource", 0, trigSourceValidator,
                Widgets.RadioButton));

            var memorySelectValidator = new VirtualEnumerationValidator<int>(
                new[]
                {
                    new EnumerationElement<int>("BRAM", 0),
                    new EnumerationElement<int>("SDRAM", 1),
                });

            // Memory select defaults to 1, the SDRAM entry.
            InternalParameters.Add(new VirtualParameter<int>("Memory Select", "MemorySelect", 1,
                memorySelectValidator, Widgets.RadioButton));
        }

        /// <summary>
        /// Conversion step that returns the samples as they are and only annotates the metadata; it
        /// does nothing when the target info is not a DataMetaInformation.
        /// </summary>
        private IEnumerable<double> StoreAddtionalSettings(IEnumerable<double> convertFrom,
            IDataMetaInformation convertFromInfo, IDataMetaInformation convertToInfo)
        {
            //store the additional analyzer parameters in the meta information
            if (convertToInfo is DataMetaInformation meta)
            {
                foreach (var par in AdditionalAnalyzerParameters)
                {
                    // Keys are the parameters' UniqueIds, so prefixed virtual ids and plain
                    // register ids both appear exactly as given; writing the same key again
                    // overwrites the earlier value.
                    meta[par.UniqueId] = par.Data;
                }
            }

            return convertFrom;
        }

        /// <summary>
        /// Links the base class's standard capture settings to this chip: samplefreq follows Fout,
        /// and iscomplex follows chip_i_only and the application mode. Each binding is created only
        /// if that global setting exists.
        /// </summary>
        private void BindStandardCaptureParameters()
        {
            //
            // We need to make sure that any standard capture parameters that we bind
            // to are bound to the global parameters
            //

            // Samplefreq parameter is a bridge to Fout, bind it to the internal Fout parameter
            if (GlobalCaptureSettings.TryGetParameter("samplefreq", out var samplefreq))
            {
                // Binding to Fout
                InternalParameterBindings.CreateBinding(samplefreq, Parameters[p + "Fout"],
                    new DecimalToDecimalConverter());
            }

            if (GlobalCaptureSettings.TryGetParameter("iscomplex", out var iscomplexpar))
            {

	            //mark complex parameter if the chip delivers I/Q data and chipAppMode is neither 0, 7 nor 8.
	            InternalParameterBindings.CreateBinding(iscomplexpar, Parameters["chip_i_only"],
		            new ActionConverter((provider, consumer) =>
		            {
			            // iscomplex is false for modes 0, 7 and 8; in every other mode it is true
			            // exactly when chip_i_only is 0. For example, mode 2 with chip_i_only 0
			            // gives true, while all active c2r flags at 1 drive chip_i_only to 1 and
			            // make it false.
			            var chipWantsIQ = provider.GetFirst<int>();
			            var isComplex = chipAppMode.Data == 7 ? false : 
				                        chipAppMode.Data == 8 ? false  :
									    (0 != chipAppMode.Data &&  0 == chipWantsIQ);
			            consumer.SetFirst(isComplex);
		            }));
            }
        }




        /// <summary>
        /// Forwards register configuration into the JESD204B sub-device in one direction only. Each
        /// JESD setting is a target and a register or virtual parameter its source, cast to the
        /// setting's type. The scr and hd flags become true only for the value 1.
        /// </summary>
        private void BindJesd204BParameters()
        {
            var set = Jesd204BInterface.JESD204BSettings;

            CreateForwardBinding(set["m"], Parameters["jtx_m_cfg"], (int val) => (byte)val);
            CreateForwardBinding(set["l"], Parameters["jtx_l_cfg"], (int val) => (byte)val);
            CreateForwardBinding(set["f"], Parameters["jtx_f_cfg"], (byte val) => val);
            CreateForwardBinding(set["np"], Parameters["jtx_np_cfg"], (int val) => (byte)val);
            CreateForwardBinding(set["scr"], Parameters["jtx_scr_cfg"], (int val) => val == 1 ? true : false);
            CreateForwardBinding(set["k"], Parameters["jtx_k_cfg"], (int val) => (byte)val);
            // The lane line rate comes from the virtual LaneLineRate, whose validator limits it to
            // 3,125,000,000 through 12,500,000,000; it is copied as a decimal without conversion.
            CreateForwardBinding<decimal>(set["lanelinerate"], Parameters[p + "LaneLineRate"]);
            CreateForwardBinding(set["s"], Parameters["jtx_s_cfg"], (byte val) => val);
            CreateForwardBinding(set["hd"], Parameters["jtx_hd_cfg"], (int val) => val == 1 ? true : false);
            CreateForwardBinding(set["n"], Parameters["jtx_n_cfg"], (int val) => ((byte)val));
        }

        /// <summary>
        /// Adds six boolean link-status flags, all false at creation.
        /// </summary>
        private void FPGAJESDLinkStatusParameter()
        {
            
            InternalParameters.Add(new VirtualParameter<bool>("JESD CLK", "jesdClk", false));
            InternalParameters.Add(new VirtualParameter<bool>("JESD REC CLK", "jesdRecClk", false));
            InternalParameters.Add(new VirtualParameter<bool>("JESD RESET", "jesdReset", false));
            InternalParameters.Add(new VirtualParameter<bool>("JESD CGS", "jesdCgs", false));
            InternalParameters.Add(new VirtualParameter<bool>("JESD ILAS", "jesdIlas", false));

  
            InternalParameters.Add(new VirtualParameter<bool>("FIFO Read READY", "fifoReadReady", false));
            
        }

        /// <summary>
        /// Locates the analysis settings sub-device and groups its parameters by name; First throws
        /// if either child is missing.
        /// </summary>
        private void BindAnalysisSettings()
        {
            // support for grouping on the analysis (fft / noise /stats / etc...) settings

            var analyzerNode = Children.OfType<IAnalysisNode>().First();

            var analyzerSettings = analyzerNode.Children.OfType<IAnalysisSettingsSubDevice>().First();

            var parameters = analyzerSettings.Parameters.GroupBy(p => p.Name);
        }

        /// <summary>
        /// Accepts Fs from 300,000,000 to 1,250,000,000 inclusive; anything outside that range
        /// returns a ValueOutOfRange error.
        /// </summary>
        private ValidationResult SampleFreq_Validator(decimal SampleFreq)
        {
            var maxrating = (int)Parameters[p + "speedGrade"].Data;

            if (SampleFreq < 300000000 || SampleFreq > 1250000000)
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueOutOfRange,
                    $@"Value must be between {300} MHz to {1250} MHz.");
            }

            return ValidationResult.Success;
                
        }


        /// <summary>
        /// Accepts a clock input from 300,000,000 to 4,000,000,000 inclusive; the default of
        /// 1,000,000,000 passes.
        /// </summary>
        private ValidationResult Clkin_Validator(decimal Clkin)
        {
            if (Clkin < 300000000 || Clkin > 4000000000)
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueOutOfRange,
                    $@"Value must be between {300} MHz to {4} GHz.");
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// The range for NSR tuning word A depends on channel A's nsr_bw_mode page. Mode 0 allows 0
        /// to 58, mode 1 allows 0 to 43, and any other mode accepts every byte.
        /// </summary>
        private ValidationResult NSR_TW0_Validator(byte TW)
        {
	        var nsr_bandwidth = (int) (((IPagedDeviceParameter)Parameters.FirstOrDefault(x => x.UniqueId == "nsr_bw_mode")).Wrappers[0]).Data;


	        if (nsr_bandwidth == 0)
            {
                if (TW < 0 || TW > 58)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                        "Value must be between 0 to 58.");
                }
            }

            if (nsr_bandwidth == 1)
            {
                if (TW < 0 || TW > 43)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                        "Value must be between 0 to 43.");
                }
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Same rule as NSR_TW0_Validator, checked against channel B's nsr_bw_mode page.
        /// </summary>
        private ValidationResult NSR_TW1_Validator(byte TW)
        {
	        var nsr_bandwidth = (int) (((IPagedDeviceParameter)Parameters.FirstOrDefault(x => x.UniqueId == "nsr_bw_mode")).Wrappers[1]).Data;


	        if (nsr_bandwidth == 0)
            {
                if (TW < 0 || TW > 58)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                        "Value must be between 0 to 58.");
                }
            }

            if (nsr_bandwidth == 1)
            {
                if (TW < 0 || TW > 43)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                        "Value must be between 0 to 43.");
                }
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// The VDR tuning-word range follows vdr_complex_en: 0 allows 2 to 6, 1 allows 0 to 15, and
        /// any other value accepts every byte.
        /// </summary>
        private ValidationResult VDR_TW_Validator(byte TW)
        {
            var complexMode = (int) Parameters["vdr_complex_en"].Data;
            if (complexMode == 0)
            {
                if (TW < 2 || TW > 6)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                        "For real mode, value must be between 2 to 6.");
                }
            }

            if (complexMode == 1)
            {
                if (TW < 0 || TW > 15)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid,
                        "For complex mode, value must be between 0 to 15.");
                }
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// One-way binding with a type change: the source value is read as ST, passed through
        /// action and written to the target as TT. No reverse delegate is supplied.
        /// </summary>
        private void CreateForwardBinding<TT, ST>(IDeviceParameter target, IDeviceParameter source, Func<ST, TT> action)
            where TT : IEquatable<TT>
            where ST : IEquatable<ST>
        {
            InternalParameterBindings.CreateBinding(target, source, new ActionConverter(
                (src, tgt) => { tgt.SetFirst(action(src.GetFirst<ST>())); }, null));
        }

        /// <summary>
        /// Like the overload above but without conversion: the value is copied unchanged as T.
        /// </summary>
        private void CreateForwardBinding<T>(IDeviceParameter target, IDeviceParameter source) where T : IEquatable<T>
        {
            InternalParameterBindings.CreateBinding(target, source,
                new ActionConverter((src, tgt) => { tgt.SetFirst(src.GetFirst<T>()); }, null));
        }

        /// <summary>
        /// Bind calls this through reflection with T closed over parameterThis.DataType, so calls
        /// from Bind always pass the type check. The else branch fires only for a direct call with
        /// a mismatched T.
        /// </summary>
        private void BindParameters<T>(IDeviceParameter parameterThis, IDeviceParameter parameterOther, IDevice other) where T : System.IEquatable<T>
        {
            if (parameterThis.DataType == typeof(T))
            {
                // The other chip's parameter is the target and this chip's parameter the source,
                // so values flow only from this chip. other and this are passed as the two devices
                // involved.
                InternalParameterBindings.CreateBinding(parameterOther, parameterThis,
                    new ActionConverter((provider, consumer) =>
                        {
                            consumer.SetFirst(provider.GetFirst<T>());
                        },
                        null), other, this);
            }
            else
            {
                throw new InvalidOperationException(StringExtensions.FormatCurrent(
                    "Parameter id={0} is not supported use BindParameters",
                    parameterThis.UniqueId));
            }
        }

        /// <summary>
        /// Adds per-channel DDC data to the metadata: the channel's NCO frequency and c2r state,
        /// picked by meta.SourceId, plus Fs, the decimation ratio and whether a DDC is on. The
        /// samples pass through unchanged.
        /// </summary>
        private IEnumerable<double> AddRaldaren6674MetaInfo(IEnumerable<double> convertFrom, IDataMetaInformation convertFromInfo, IDataMetaInformation convertToInfo)
        {

	        // All four NCO and c2r parameters are looked up again on every call, and a missing one
	        // leaves null in its slot.
	        var ncoPars = Enumerable.Range(0, 4).Select(x =>
		        Parameters.OfType<IDeviceParameter<decimal>>().FirstOrDefault(par =>
			        par.UniqueId.Equals($"{p}ddc_{x}_nco_freq"))).ToArray();

            var c2rPars = Enumerable.Range(0, 4).Select(x =>
                Parameters.OfType<IDeviceParameter<int>>().FirstOrDefault(p => p.UniqueId.Equals($"ddc_{x}_c2r_en"))).ToArray();

            var meta = convertToInfo as DataMetaInformation;
            // meta.SourceId indexes the four-element arrays, so it must be between 0 and 3, and
            // the as-cast above must have produced a DataMetaInformation.
            meta["NcoFrequency"] = ncoPars[meta.SourceId].Data;
            meta["AdcSampleFrequency"] = Parameters[$"{p}Fs"].Data;
            meta["ChipDecimationRatio"] = chipDecimationRatio.Data;
            meta["IsComplexToRealConversionEnabled"] = c2rPars[meta.SourceId].Data != 0;
            // IsDDCOn holds only for modes 1 to 6; mode 0 and modes 7 and above give false.
            meta["IsDDCOn"] = chipAppMode.Data != 0 && chipAppMode.Data < 7;

            return convertFrom;
        }

        /// <summary>
        /// Returns the prefixed NCO frequency parameter for DDC x, or null if it is absent.
        /// </summary>
        private IDeviceParameter<decimal> ddcParameter(int x) => Parameters.OfType<IDeviceParameter<decimal>>()
            .FirstOrDefault(par => par.UniqueId.Equals($"{p}ddc_{x}_nco_freq"));

        /// <summary>
        /// Returns the unprefixed c2r enable parameter for DDC x, or null if it is absent.
        /// </summary>
        private IDeviceParameter<int> c2rParameter(int x) => Parameters.OfType<IDeviceParameter<int>>().FirstOrDefault(p => p.UniqueId.Equals($"ddc_{x}_c2r_en"));

        /// <summary>
        /// Copies the prefixed SampleCount value from the provider into the consumer's first value.
        /// </summary>
        private void ProviderMasterToSlaveSampleCountUpdate(IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer)
        {
            consumer.SetFirst(provider.GetData<BigInteger>($"{p}SampleCount"));
        }

        /// <summary>
        /// Same rule as the iscomplex binding: false for modes 0, 7 and 8, and otherwise true when
        /// the provider's first value is 0.
        /// </summary>
        private void ProviderMasterToSlaveOperatingModeUpdate(IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer)
        {
            var chipWantsIQ = provider.GetFirst<int>();
            var fullBW = (chipAppMode.Data == 7 || 
										chipAppMode.Data == 8)? false : 
						 										(0 != chipAppMode.Data && 0 == chipWantsIQ);
            consumer.SetFirst(fullBW);
        }
    }
}

/*
 * Extends a standard memory-mapped register chip with virtual parameters that present register
 * fields as user-facing values and derived frequencies. Initialization first builds the base
 * parameters and memory map, then creates every virtual parameter and binds it to register fields
 * through converters. The first delegate of each converter reads fields into the virtual
 * parameter; an optional second delegate writes edits back. Derived frequencies form chains:
 * selected reference, then PFD input, then VCO frequency using the feedback divide value, with a
 * parallel chain for PLL1. The fields OldPll0LoopMode and FracNMode_SDMState are shared by both
 * directions of the loop-mode binding, and several converters throw to reject field combinations.
 */
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using RENDABEX.Evaluation;
using System;
using System.Linq;
using System.Numerics;

namespace Chip.AD9576
{
    /// <summary>
    /// Register fields are reached only through Parameters by name string, so each name used below
    /// must exist in the memory map. Where a field is cast to IDeviceParameter&lt;T&gt;, its data
    /// type must also match T, or the cast fails at initialization.
    /// </summary>
    public sealed class AD9576Chip : StandardMemoryChip
    {
        #region Fields
        /// <summary>
        /// Holds the Integer_Mode value saved when PLL0 leaves loop mode 0. It is restored when the
        /// loop mode returns to 0 and Integer_Mode is still 1.
        /// </summary>
        private int FracNMode_SDMState;
        /// <summary>
        /// -1 means no loop mode has been seen yet. The first register read replaces it without
        /// counting as a change.
        /// </summary>
        private int OldPll0LoopMode = -1;
        private BigInteger N0aDiv_Active = 0;
        /// <summary>
        /// Set whenever the node's parent changes; see OnParentChanged.
        /// </summary>
        private DortaTor.Csa.Evaluation.Boards.ControllerBoardBase _board;

        public DortaTor.Csa.Evaluation.Boards.ControllerBoardBase Board
        {
            get { return _board; }
            set { _board = value; }
        }
        #endregion Fields

        #region Constructors
        /// <summary>
        /// The base class receives a register controller built with fixed arguments. Those
        /// arguments are not interpreted anywhere in this class.
        /// </summary>
        public AD9576Chip() : base(new RaldarenSpiExtendedRegisterController(16, 8, true, false, 16))
        {
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// The order matters. CreateChipParameters indexes Parameters by register-field name and
        /// copies their validators, so the base parameters and the memory map must already exist
        /// before it runs.
        /// </summary>
        protected override void InitializeParameters()
        {
            base.InitializeParameters();
            var register_map = this.MemoryMap; // Done to trigger the initialization of the memory map.
            CreateChipParameters();

        }

        /// <summary>
        /// The explicit cast throws InvalidCastException if the new parent is not a
        /// ControllerBoardBase. A null parent sets Board to null.
        /// </summary>
        protected override void OnParentChanged(ValueChangedEventArgs<IObjectNode> e)
        {
            base.OnParentChanged(e);
            this.Board = (DortaTor.Csa.Evaluation.Boards.ControllerBoardBase)e.NewValue;
        }
        /// <summary>
        /// Builds every virtual parameter and binding in one pass. Each ActionConverter's first
        /// delegate copies or derives a value from the listed source parameters into the virtual
        /// parameter. A second delegate, where present, writes the virtual value back to the
        /// register field. Several second delegates only return, which leaves derived values such
        /// as frequencies read-only.
        /// </summary>
        private void CreateChipParameters()
        {
            // Indexed by the R1_Div enumeration code, not by the divide ratio. For example, code 2
            // yields 1.5 and code 7 yields 8. Index 0 ("Off") holds 0, so the PLL1 PFD calculation
            // checks for code 0 before dividing.
            var _R1DivValues = new double[] { 0, 1, 1.5, 2, 3, 4, 6, 8 };
            // Reference inputs are limited to 8 kHz through 325 MHz in Hz with no prefix.
            var fmin = new decimal(8e3);
            var fmax = new decimal(325e6);
            var RefRange = new VirtualRangeValidator<decimal>(fmin, fmax, Prefixes.None, Units.Hz);
            // The PLL0 PFD input frequency is validated to 0 through 925 MHz.
            var PLL0_PFD = new VirtualRangeValidator<decimal>(new decimal(0), new decimal(925e6), Prefixes.None, Units.Hz);

            // This overload sets the default to the range minimum, so Fvco starts at 0 Hz.
            var Fvco = makeFrequencyParam("VCO Frequency", "Fvco", new decimal(0), new decimal(ulong.MaxValue));
            // This overload takes its default from PLL0_PFD.Min, which is 0 Hz.
            var Fin_pfd = makeFrequencyParam("PFD Input Frequency", "Fin_pfd", PLL0_PFD);


            var Fvco1 = makeFrequencyParam("VCO1 Output Frequency", "Fout_VCO1", new decimal(0), new decimal(ulong.MaxValue));
            var Fin_pfd1 = makeFrequencyParam("PFD1 Input Frequency", "PFD1_Fin", new decimal(0), new decimal(ulong.MaxValue));

            var Fref_sel = makeFrequencyParam("Selected Ref Frequency", "Fref_sel", new decimal(0), new decimal(ulong.MaxValue));

            // Accepts 12 to 256 through the text box. The value is filled from N0_0, FRAC, MOD and
            // Integer_Mode by a binding further down.
            var vpFracNValue = InternalParameters.Add(new VirtualParameter<decimal>("FracN Value", "FracNValue", new decimal(0), new VirtualRangeValidator<decimal>(new decimal(12.0), new decimal(256.0)), Widgets.TextBox));
            var vpN0_SDM_Active = InternalParameters.Add(new VirtualParameter<bool>("N0_SDM_Active", "N0 SDM Active", true));
            var dpN0aDiv = (IDeviceParameter<BigInteger>)Parameters["N0_1"];
            var dpN0Fraction = (IDeviceParameter<BigInteger>)Parameters["N0_0_Fraction"];
            var dpN0Modulus = (IDeviceParameter<BigInteger>)Parameters["N0_0_Modulus"];
            // Reuses a register field's validator and widget, so the UI accepts the same values as
            // that field.
            var vpSDMMod = InternalParameters.Add(new VirtualParameter<BigInteger>("MOD Value", "SDM_Mod", new BigInteger(0), dpN0Fraction.Validator, dpN0Fraction.Widget));
            var vpSDMFrac = InternalParameters.Add(new VirtualParameter<BigInteger>("FRAC Value", "SDM_Frac", new BigInteger(0), dpN0Modulus.Validator, dpN0Modulus.Widget));
            var dpSDM_Powerdown = (IDeviceParameter<int>)Parameters["Integer_Mode"];
            // Mirrors Integer_Mode as a two-entry dropdown: 0 shows "False" and 1 shows "True".
            var vpSDM_Powerdown = InternalParameters.Add(new VirtualParameter<int>("N0 SDM Powerdown", "N0_SDM_PowerDown", 1, new VirtualEnumerationValidator<int>(new EnumerationElement<int>("False", 0), new EnumerationElement<int>("True", 1)), Widgets.Dropdown));
            var dpPLL0_LoopMode = (IDeviceParameter<int>)Parameters["PLL0_Loop_Mode"];
            // Shares the PLL0_Loop_Mode field's validator, so the same set of loop modes is
            // accepted here as on the register.
            var vpPLL0_LoopMode = InternalParameters.Add(new VirtualParameter<int>("N0LoopMode", "N0LoopMode", 0, dpPLL0_LoopMode.Validator));

            var vp10_Clock_Select = InternalParameters.Add(new VirtualParameter<byte>("Out10_Clk_Sel", "Out10_Clk_Sel", 1));
            var vpPLL1_PD = InternalParameters.Add(new VirtualParameter<bool>("PLL1 Powerdown", "PLL1_PD", true, Widgets.Checkbox));

            var vpActiveReference = InternalParameters.Add(new VirtualParameter<int>("Active Reference", "ActiveRef", 0, new VirtualEnumerationValidator<int>(new EnumerationElement<int>("Ref 0", 0), new EnumerationElement<int>("Ref 1", 1))));
            var vpRefSelPin = InternalParameters.Add(new VirtualParameter<int>("Reference Select Pin", "REF_SEL_Pin", 0, new VirtualEnumerationValidator<int>(new EnumerationElement<int>("Ref 0", 0), new EnumerationElement<int>("Ref 1", 1))));
            var vpPll0_FBDiv_Value = InternalParameters.Add(new VirtualParameter<decimal>("PLL0 Feedback Divider Value", "PLL0_FBDiv_Value", new decimal(0)));
            var vpRDiv = InternalParameters.Add(new VirtualParameter<byte>("R0 Divider", "R0Div", 1, new VirtualRangeValidator<byte>(1, 63), Widgets.TextBox));

            var vpFRef0 = makeFrequencyParam("Ref0 Frequency", "FRef0", new decimal(25e6), RefRange);
            var vpFRef1 = makeFrequencyParam("Ref1 Frequency", "FRef1", new decimal(25e6), RefRange);
            var vpFRef2 = makeFrequencyParam("Ref2 Frequency", "FRef2", new decimal(25e6), RefRange);

            // The enumeration codes 0–7 line up with the indices of _R1DivValues. The label of
            // each code matches the ratio stored at that index.
            var vpR1_Div = InternalParameters.Add(new VirtualParameter<int>("R1-Divider", "R1_Div", 0, new VirtualEnumerationValidator<int>(new EnumerationElement<int>("Off", 0), new EnumerationElement<int>("/1", 1), new EnumerationElement<int>("/1.5", 2), new EnumerationElement<int>("/2", 3), new EnumerationElement<int>("/3", 4), new EnumerationElement<int>("/4", 5), new EnumerationElement<int>("/6", 6), new EnumerationElement<int>("/8", 7)), Widgets.Dropdown));
            var vpR1Div_Enable = InternalParameters.Add(new VirtualParameter<bool>("R1 Divider Enable", "R1Div_Enable", true, Widgets.Checkbox));
            var vpQ3ClkSel = InternalParameters.Add(new VirtualParameter<byte>("Q3ClkSel", "Q3_Clock_Select", 0, new VirtualEnumerationValidator<byte>(new EnumerationElement<byte>("PLL1 Clock", 0), new EnumerationElement<byte>("PLL0 Clock", 1))));
            var vpOut89ClkSel = InternalParameters.Add(new VirtualParameter<byte>("Out89ClkSel", "Out89_Clock_Select", 0, new VirtualEnumerationValidator<byte>(new EnumerationElement<byte>("PLL1 In", 0), new EnumerationElement<byte>("Q3 Out", 1))));



            // Takes the validator of N0_1, so entries are range-checked the same way as the
            // register field.
            var vpN0a_Ratio = InternalParameters.Add(new VirtualParameter<BigInteger>("N0a Divide Ratio", "N0a_Div_Ratio", new BigInteger(0), dpN0aDiv.Validator));

            // Only 0 ("Agreement") and 3 ("Disagreement") are enumerated. The binding below passes
            // the REF_Freq_HL value through unchanged.
            var vpPLL0RefStatusMonNotAct = InternalParameters.Add(new VirtualParameter<int>("PLL0 Reference Status (MonitorNotActive)", "PLL0_REF_STAT_MNA", 0, new VirtualEnumerationValidator<int>(new EnumerationElement<int>("Agreement", 0), new EnumerationElement<int>("Disagreement", 3))));
            var vpRef0Present = InternalParameters.Add(new VirtualParameter<bool>("REF0 Present", "REF0_Present", false, Widgets.Checkbox));
            var vpRef1Present = InternalParameters.Add(new VirtualParameter<bool>("REF1 Present", "REF1_Present", false, Widgets.Checkbox));
            var vpRef2Present = InternalParameters.Add(new VirtualParameter<bool>("REF2 Present", "REF2_Present", false, Widgets.Checkbox));

            // Out0–Out7 default to differential and Out8–Out10 do not. Of these, only Out8, Out9
            // and Out10 are bound to register fields below.
            var vpOut0DiffMode = InternalParameters.Add(new VirtualParameter<bool>("Out0 Diff Mode", "OUT0_DIFF_MODE", true, Widgets.Checkbox));
            var vpOut1DiffMode = InternalParameters.Add(new VirtualParameter<bool>("Out1 Diff Mode", "OUT1_DIFF_MODE", true, Widgets.Checkbox));
            var vpOut2DiffMode = InternalParameters.Add(new VirtualParameter<bool>("Out2 Diff Mode", "OUT2_DIFF_MODE", true, Widgets.Checkbox));
            var vpOut3DiffMode = InternalParameters.Add(new VirtualParameter<bool>("Out3 Diff Mode", "OUT3_DIFF_MODE", true, Widgets.Checkbox));
            var vpOut4DiffMode = InternalParameters.Add(new VirtualParameter<bool>("Out4 Diff Mode", "OUT4_DIFF_MODE", true, Widgets.Checkbox));
            var vpOut5DiffMode = InternalParameters.Add(new VirtualParameter<bool>("Out5 Diff Mode", "OUT5_DIFF_MODE", true, Widgets.Checkbox));
            var vpOut6DiffMode = InternalParameters.Add(new VirtualParameter<bool>("Out6 Diff Mode", "OUT6_DIFF_MODE", true, Widgets.Checkbox));
            var vpOut7DiffMode = InternalParameters.Add(new VirtualParameter<bool>("Out7 Diff Mode", "OUT7_DIFF_MODE", true, Widgets.Checkbox));
            var vpOut8DiffMode = InternalParameters.Add(new VirtualParameter<bool>("Out8 Diff Mode", "OUT8_DIFF_MODE", false, Widgets.Checkbox));
            var vpOut9DiffMode = InternalParameters.Add(new VirtualParameter<bool>("Out9 Diff Mode", "OUT9_DIFF_MODE", false, Widgets.Checkbox));
            var vpOut10DiffMode = InternalParameters.Add(new VirtualParameter<bool>("Out10 Diff Mode", "OUT10_DIFF_MODE", false, Widgets.Checkbox));
            var vpChipPowerDown = InternalParameters.Add(new VirtualParameter<bool>("Chip Power Down", "Chip_Power_Down", false, Widgets.Checkbox));

            // Read: a field value of 1 shows as true, and any other value as false. Write: true
            // stores 1 and false stores 0.
            InternalParameterBindings.CreateBinding(InternalParameters[vpChipPowerDown.UniqueId], Parameters["Chip_Power_Down"],
                new ActionConverter((provider, consumer) =>
                {
                    var chipPowerDown = provider.GetData<int>("Chip_Power_Down"); // get value from underlying register field
                    consumer.SetData(vpChipPowerDown.UniqueId, chipPowerDown == 1);
                },
                (provider, consumer) =>
                {
                    var chipPowerDownVp = provider.GetData<bool>(vpChipPowerDown.UniqueId);
                    consumer.SetData("Chip_Power_Down", chipPowerDownVp ? 1 : 0);
                }
                ));
            // Only a register-to-parameter delegate is given. Formats 0, 5 and 6 show as
            // single-ended (false), and every other format code shows as differential. The Ch9 and
            // Ch10 bindings apply the same mapping.
            InternalParameterBindings.CreateBinding(InternalParameters[vpOut8DiffMode.UniqueId], Parameters["Ch8_Driver_Format"],
                new ActionConverter((provider, consumer) =>
                {
                    var diffMode_data = provider.GetData<int>("Ch8_Driver_Format"); // get value from underlying register field
                    bool diffMode;
                    switch (diffMode_data)
                    {
                        case 0:
                            {
                                diffMode = false;
                                break;
                            }
                        case 5:
                        case 6:
                            {
                                diffMode = false;
                                break;
                            }
                        default:
                            {
                                diffMode = true;
                                break;
                            }
                    }
                    consumer.SetData(vpOut8DiffMode.UniqueId, diffMode);
                }
                ));
            InternalParameterBindings.CreateBinding(InternalParameters[vpOut9DiffMode.UniqueId], Parameters["Ch9_Driver_Format"],
                new ActionConverter((provider, consumer) =>
                {
                    var diffMode_data = provider.GetData<int>("Ch9_Driver_Format"); // get value from underlying register field
                    bool diffMode;
                    switch (diffMode_data)
                    {
                        case 0:
                            {
                                diffMode = false;
                                break;
                            }
                        case 5:
                        case 6:
                            {
                                diffMode = false;
                                break;
                            }
                        default:
                            {
                                diffMode = true;
                                break;
                            }
                    }
                    consumer.SetData(vpOut9DiffMode.UniqueId, diffMode);
                }
                ));
            InternalParameterBindings.CreateBinding(InternalParameters[vpOut10DiffMode.UniqueId], Parameters["Ch10_Driver_Format"],
                new ActionConverter((provider, consumer) =>
                {
                    var diffMode_data = provider.GetData<int>("Ch10_Driver_Format"); // get value from underlying register field
                    bool diffMode;
                    switch (diffMode_data)
                    {
                        case 0:
                            {
                                diffMode = false;
                                break;
                            }
                        case 5:
                        case 6:
                            {
                                diffMode = false;
                                break;
                            }
                        default:
                            {
                                diffMode = true;
                                break;
                            }
                    }
                    consumer.SetData(vpOut10DiffMode.UniqueId, diffMode);
                }
                ));
            // Copies the field value without mapping. A value other than 0 or 3 is passed to a
            // parameter whose enumeration lists only those two.
            InternalParameterBindings.CreateBinding(new IDeviceParameter[] { vpPLL0RefStatusMonNotAct },  Parameters["REF_Freq_HL"],
                new ActionConverter((provider, consumer) =>
                {
                    var refStatus = provider.GetData<int>("REF_Freq_HL");
                    consumer.SetData(vpPLL0RefStatusMonNotAct.UniqueId, refStatus);
                }
                ));
            // The field is a loss-of-reference flag. A value of 0 means the reference is present,
            // and any nonzero value means it is absent. The REF1 and REF2 bindings work the same
            // way.
            InternalParameterBindings.CreateBinding(InternalParameters[vpRef0Present.UniqueId], Parameters["REF0_LOR"],
                new ActionConverter((provider, consumer) =>
                {
                    var lor_data = provider.GetData<int>("REF0_LOR");
                    var ref0_present = lor_data == 0 ? true : false;
                    consumer.SetData(vpRef0Present.UniqueId, ref0_present);
                }
                ));
            InternalParameterBindings.CreateBinding(InternalParameters[vpRef1Present.UniqueId], Parameters["REF1_LOR"],
                new ActionConverter((provider, consumer) =>
                {
                    var lor_data = provider.GetData<int>("REF1_LOR");
                    var ref1_present = lor_data == 0 ? true : false;
                    consumer.SetData(vpRef1Present.UniqueId, ref1_present);
                }
                ));
            InternalParameterBindings.CreateBinding(InternalParameters[vpRef2Present.UniqueId], Parameters["REF2_LOR"],
                new ActionConverter((provider, consumer) =>
                {
                    var lor_data = provider.GetData<int>("REF2_LOR");
                    var ref2_present = lor_data == 0 ? true : false;
                    consumer.SetData(vpRef2Present.UniqueId, ref2_present);
                }
                ));
            // Any nonzero field value reads as powered down. Writing back stores 1 for true and 0
            // for false.
            InternalParameterBindings.CreateBinding(InternalParameters[vpPLL1_PD.UniqueId], Parameters["PLL1_PD"],
                new ActionConverter((provider, consumer) =>
                {
                    var pll1_pd = provider.GetData<int>("PLL1_PD");
                    bool pll1PowerDown = pll1_pd == 0 ? false : true;
                    consumer.SetData(vpPLL1_PD.UniqueId, pll1PowerDown);
                },
                (provider, consumer) =>
                {
                    var pll1_pd = provider.GetData<bool>(vpPLL1_PD.UniqueId);
                    consumer.SetData("PLL1_PD", pll1_pd ? 1 : 0);
                }
                ));
            // Rejects an N0_1 ratio of 3 or less when PLL0 is in loop mode 1; for example, N0_1 =
            // 3 in mode 1 throws, while the same value in mode 0 passes. The loop mode comes from
            // vpPLL0_LoopMode.Data rather than the provider, so the check depends on that virtual
            // parameter already holding the current mode.
            InternalParameterBindings.CreateBinding(new IDeviceParameter[] { vpN0a_Ratio, vpPLL0_LoopMode }, new IDeviceParameter[] { dpN0aDiv },
                new ActionConverter((provider, consumer) =>
                {
                    var n0aRatio = provider.GetData<BigInteger>("N0_1");
                    int actualPLL0_LoopMode = vpPLL0_LoopMode.Data;
                    if ((actualPLL0_LoopMode == 1) && (n0aRatio <= 3))
                        throw new System.ArgumentOutOfRangeException("Invalid divide ratio for divider N0a.  Valid values are 4-4095");
                    consumer.SetData(vpN0a_Ratio.UniqueId, n0aRatio);
                }
                ));
            // Both directions of this binding track loop-mode transitions in OldPll0LoopMode and
            // FracNMode_SDMState. Leaving mode 0 saves Integer_Mode and forces it to 1. Returning
            // to 0 restores the saved value if Integer_Mode is still 1. Entering mode 1 raises
            // N0_1 to 4 when it is 3 or less.
            InternalParameterBindings.CreateBinding(vpPLL0_LoopMode, Parameters["PLL0_Loop_Mode"],
                new ActionConverter((source, target) => // source is from the chip, target is out to the UI
                {
                    var pll0Loopmode_data = source.GetData<int>("PLL0_Loop_Mode"); // value from the chip
                    var SDMSSpowerdown = Parameters["Integer_Mode"] as IDeviceParameter<int>; // Powerdown is a SourceSinkParameter
                    // Treats the first read as the baseline, so no transition logic runs on that
                    // read.
                    if (OldPll0LoopMode == -1) // defaults to -1 at class instantiation, but set to the first read.
                        OldPll0LoopMode = pll0Loopmode_data;

                    // Worked case: old mode 0, Integer_Mode 0, new mode 1 saves 0, sets
                    // Integer_Mode to 1 and raises an N0_1 of 2 to 4. A later return to mode 0
                    // finds Integer_Mode 1 and restores it to 0.
                    if (pll0Loopmode_data != OldPll0LoopMode)
                    {
                        int integerMode = SDMSSpowerdown.Data;

                        if ((pll0Loopmode_data == 0) && (OldPll0LoopMode != 0) && (SDMSSpowerdown.Data == 1))
                            SDMSSpowerdown.Data = FracNMode_SDMState;
                        if ((pll0Loopmode_data != 0) && (OldPll0LoopMode == 0))
                        {
                            FracNMode_SDMState = SDMSSpowerdown.Data;
                            SDMSSpowerdown.Data = 1;        // default to off
                        }
                        if ((pll0Loopmode_data == 1) && (OldPll0LoopMode != 1) && (dpN0aDiv.Data <= 3))
                            dpN0aDiv.Data = 4;
                        // Updated only after all transition checks, because each check compares
                        // against the previous mode.
                        OldPll0LoopMode = pll0Loopmode_data;
                    }

                    target.SetData<int>(vpPLL0_LoopMode.UniqueId, (byte)pll0Loopmode_data);
                },
                (target, source) => // consumer pushes back to the chip
                {
                    var pll0Loopmode_data_VP = target.GetData<int>(vpPLL0_LoopMode.UniqueId); // value in a VP
                    var SDMSSpowerdown = Parameters["Integer_Mode"] as IDeviceParameter<int>; // Powerdown is a SourceSinkParameter
                    // The register is written before the transition logic runs. Any Integer_Mode
                    // or N0_1 adjustment therefore follows the new loop mode.
                    source.SetData("PLL0_Loop_Mode", pll0Loopmode_data_VP);
                    // Same transition rules as the read direction, applied to the value entered in
                    // the virtual parameter. There is one extra case for leaving mode 1 with N0_1
                    // at 3 or less.
                    if (pll0Loopmode_data_VP != OldPll0LoopMode)
                    {
                        if ((pll0Loopmode_data_VP == 0) && (OldPll0LoopMode != 0) && (SDMSSpowerdown.Data == 1))
                            SDMSSpowerdown.Data = FracNMode_SDMState;
                        if ((pll0Loopmode_data_VP != 0) && (OldPll0LoopMode == 0))
                        {
                            FracNMode_SDMState = SDMSSpowerdown.Data;
                            SDMSSpowerdown.Data = 1;        // default to off
                        }
                        if ((pll0Loopmode_data_VP == 1) && (OldPll0LoopMode != 1) && (dpN0aDiv.Data <= 3))
                            dpN0aDiv.Data = 4;
                        if ((pll0Loopmode_data_VP != 1) && (OldPll0LoopMode == 1) && (dpN0aDiv.Data <= 3))
                        {
                            dpN0aDiv.Data += 1;
                            dpN0aDiv.Data -= 1;
                        }
                        // Recording the new mode here keeps a later register read of the same mode
                        // from running the transitions a second time.
                        OldPll0LoopMode = pll0Loopmode_data_VP;
                    }
                }
                ));
            // Combines two register flags into one three-way selection: 0 is pin-selected, 1 is
            // register-selected, and 2 is automatic.
            var vpRefSelMode = InternalParameters.Add(new VirtualParameter<int>("Ref Select Mode", "RefSelMode", 0, new VirtualEnumerationValidator<int>(new EnumerationElement<int>("Manual (pin)", 0), new EnumerationElement<int>("Manual (reg)", 1), new EnumerationElement<int>("Automatic", 2))));
            InternalParameterBindings.CreateBinding(vpRefSelMode, new IDeviceParameter[] { Parameters["Enable_Auto_REF_Smooth_SW"], Parameters["Enable_Soft_REF_SEL"] },
                new ActionConverter((provider, consumer) =>
                {
                    // Automatic takes precedence. If Enable_Auto_REF_Smooth_SW is set, the mode
                    // reads as 2 regardless of Enable_Soft_REF_SEL.
                    var enableAuto = provider.GetData<bool>("Enable_Auto_REF_Smooth_SW");
                    var enableSoft = provider.GetData<bool>("Enable_Soft_REF_SEL");
                    int refMode = 0;
                    if (enableAuto)
                        refMode = 2;
                    else
                    {
                        refMode = enableSoft ? 1 : 0;   // 0=Manual by pin, 1=Manual by VP
                    }
                    consumer.SetData(vpRefSelMode.UniqueId, refMode);
                },
                (provider, consumer) =>
                {
                    // Codes other than 0 and 1 fall to the default branch, which sets automatic
                    // mode.
                    switch (provider.GetData<byte>(vpRefSelMode.UniqueId))
                    {
                        case 0:     // Manual select by pin
                            {
                                consumer.SetData("Enable_Auto_REF_Smooth_SW", false);
                                consumer.SetData("Enable_Soft_REF_SEL", false);
                                break;
                            }
                        case 1:     // Manual select by Soft (VP)
                            {
                                consumer.SetData("Enable_Auto_REF_Smooth_SW", false);
                                consumer.SetData("Enable_Soft_REF_SEL", true);
                                break;
                            }
                        default:     // Automatic
                            {
                                consumer.SetData("Enable_Auto_REF_Smooth_SW", true);
                                consumer.SetData("Enable_Soft_REF_SEL", false);
                                break;
                            }
                    }
                }
                ));
            // Resolves which reference is active. In automatic mode the result comes from the
            // REF_ACT status field. Otherwise it comes from Soft_REF_SEL when soft selection is
            // enabled, and from the REF_SEL_Pin virtual parameter when it is not.
            InternalParameterBindings.CreateBinding(vpActiveReference, new IDeviceParameter[] { Parameters["REF_ACT"],
                Parameters["Enable_Soft_REF_SEL"], Parameters["Soft_REF_SEL"], Parameters["Enable_Auto_REF_Smooth_SW"], vpRefSelPin, Parameters["Ref_Switchover_Mode"]},
                new ActionConverter((provider, consumer) =>
                {
                    var enableAuto = provider.GetData<bool>("Enable_Auto_REF_Smooth_SW");
                    var enableSoftSel = provider.GetData<int>("Enable_Soft_REF_SEL");
                    var act = provider.GetData<int>("Soft_REF_SEL");
                    var refACT = provider.GetData<int>("REF_ACT");
                    var refPinSelect = vpRefSelPin.Data;
                    int refSelect;
                    if (enableAuto)
                        refSelect = refACT;
                    else
                    {
                        if (enableSoftSel == 1)
                            refSelect = act;
                        else
                            refSelect = refPinSelect;

                    }
                    consumer.SetData(vpActiveReference.UniqueId, refSelect);
                }
                ));
            var dpPLL1_Enable2X = (IDeviceParameter<int>)Parameters["PLL1_Enable_X2"];
            var dpR1Ratio = (IDeviceParameter<int>)Parameters["R1_Div"];
            var vpPLL1_Enable2X = InternalParameters.Add(new VirtualParameter<int>("Enable PLL1 Input Doubler", "PLL1_Enable2X", 1, dpPLL1_Enable2X.Validator, dpPLL1_Enable2X.Widget));
            // With the doubler off, R1 code 0 would give the PLL1 PFD input a value of 0 Hz (see
            // the Fin_pfd1 binding). Raising R1 to code 1 avoids that case.
            InternalParameterBindings.CreateBinding(vpPLL1_Enable2X, dpPLL1_Enable2X,
                new ActionConverter((provider, consumer) =>
                {
                    var X2 = provider.GetData<int>(dpPLL1_Enable2X.UniqueId);
                    consumer.SetData(vpPLL1_Enable2X.UniqueId, X2);
                    if ((X2 == 0) && (dpR1Ratio.Data==0))
                        dpR1Ratio.Data = 1;      // illegal value with PLL1 X2 logic
                }
                ));
            // R1Div_Enable is false exactly when R1_Div is 0 ("Off"). The write direction stores
            // only R1_Div, so editing R1Div_Enable alone changes no register.
            InternalParameterBindings.CreateBinding(new IDeviceParameter[] { vpR1_Div, vpR1Div_Enable }, new IDeviceParameter[] { Parameters["R1_Div"], Parameters["PLL1_Enable_X2"] },
                new ActionConverter((provider, consumer) =>
                {
                    var R1div_data = provider.GetData<int>("R1_Div");
                    var pll1Enable2x = provider.GetData<int>("PLL1_Enable_X2");
                    if (R1div_data == 0)    // Off
                    {
                        consumer.SetData(vpR1Div_Enable.UniqueId, false);
                    }
                    else
                    {
                            consumer.SetData(vpR1Div_Enable.UniqueId, true);
                    }
                    consumer.SetData(vpR1_Div.UniqueId, R1div_data);
                },
                (provider, consumer) =>
                {
                    var R1_Div = provider.GetData<int>(vpR1_Div.UniqueId);
                    consumer.SetData("R1_Div", R1_Div);
                }
                ));
            // Straight copy in both directions. The virtual parameter limits entries to 1–63.
            InternalParameterBindings.CreateBinding(vpRDiv, Parameters["R0"],
                new ActionConverter((provider, consumer) =>
                {
                    var rdiv_data = provider.GetData<byte>("R0");
                    consumer.SetData(vpRDiv.UniqueId, rdiv_data);
                },
                (provider, consumer) =>
                {
                    var rdiv_data = provider.GetData<byte>(vpRDiv.UniqueId);
                    consumer.SetData("R0", rdiv_data);
                }
                ));
            // Although more sources are listed, the result depends only on REF_ACT and the Ref0
            // and Ref1 frequencies. For example, REF_ACT = 1 with Ref1 at 30 MHz gives 30 MHz, and
            // any other REF_ACT value gives the Ref0 frequency.
            InternalParameterBindings.CreateBinding(Fref_sel, new IDeviceParameter[] {Parameters["REF_ACT"], Parameters["Enable_Soft_REF_SEL"],
                                                                                      Parameters["Soft_REF_SEL"], Parameters["Enable_Auto_REF_Smooth_SW"],
                                                                                      vpFRef0, vpFRef1, vpRefSelPin, Parameters["Ref_Switchover_Mode"]},
                new ActionConverter((source, target) =>
                {
                    var refFreq0 = source.GetData<decimal>(vpFRef0.UniqueId);
                    var refFreq1 = source.GetData<decimal>(vpFRef1.UniqueId);
                    var sel_src = source.GetData<int>("REF_ACT");
                    decimal refout = sel_src == 1 ? refFreq1 : refFreq0;
                    target.SetData(Fref_sel.UniqueId, refout);

                }, (provider, consumer) => { return; }));
            // With the doubler enabled, R0 is ignored and the result is twice the selected
            // reference; for example, 25 MHz gives 50 MHz. Otherwise the reference is divided by
            // R0, so 25 MHz with R0 = 5 gives 5 MHz.
            InternalParameterBindings.CreateBinding(InternalParameters[Fin_pfd.UniqueId], new IDeviceParameter[] { Fref_sel, Parameters["Enable_X2"], Parameters["R0"] },
                new ActionConverter((source, target) => // R0_div and Enable_X2 see through to the chip
                {
                    byte r0_div = source.GetData<byte>("R0");
                    int enableX2 = source.GetData<int>("Enable_X2");
                    decimal vco_d = source.GetData<decimal>(Fref_sel.UniqueId);
                    decimal div = new decimal(0);
                    if (enableX2 == 1) // 2 * Fin/R0
                    {
                        div = vco_d * 2;
                    }
                    else
                    {
                        // An R0 of 0 read from the register is reported as 0 Hz rather than
                        // dividing. The R0 virtual parameter itself limits entries to 1–63.
                        div = r0_div == 0 ? 0 : vco_d / r0_div;
                    }
                    target.SetData(Fin_pfd.UniqueId, div);

                }, (provider, consumer) => { return; }));
            // The VCO frequency is the PLL0 PFD input multiplied by the feedback divide value; for
            // example, 5 MHz × 100 gives 500 MHz. Both inputs are themselves outputs of other
            // bindings in this method.
            InternalParameterBindings.CreateBinding(new VirtualParameter<decimal>[] { Fvco }, new IDeviceParameter[] { vpPll0_FBDiv_Value, Fin_pfd },
                new ActionConverter((source, target) =>
                {
                    decimal pfd_in = source.GetData<decimal>(Fin_pfd.UniqueId);
                    decimal pll0_fb_div = source.GetData<decimal>(vpPll0_FBDiv_Value.UniqueId);
                    decimal vco_d = pfd_in * pll0_fb_div;
                    target.SetData(Fvco.UniqueId, vco_d);
                }, (provider, consumer) => { return; }));
            // Both directions copy the value unchanged and then call Validate_PLL0_N0_IntegerMode.
            // That method reads Integer_Mode and PLL0_Loop_Mode from Parameters, so it can throw
            // after the copy has already taken place.
            InternalParameterBindings.CreateBinding(vpSDM_Powerdown, Parameters["Integer_Mode"],
                new ActionConverter((provider, consumer) =>
                {
                    var integer_mode = provider.GetData<int>("Integer_Mode");
                    var powcalc = integer_mode;
                    consumer.SetData(vpSDM_Powerdown.UniqueId, powcalc);
                    Validate_PLL0_N0_IntegerMode();

                }, (provider, consumer) =>
                {
                    var sdm_pd = provider.GetData<int>(vpSDM_Powerdown.UniqueId);
                    consumer.SetData("Integer_Mode", sdm_pd);
                    Validate_PLL0_N0_IntegerMode();
                }
                ));
            // The write direction requires FRAC to be strictly less than MOD. This check is
            // skipped when MOD is 0 or Integer_Mode is nonzero. For example, MOD 1000 with FRAC
            // 1000 throws in fractional mode, while FRAC 999 is written.
            InternalParameterBindings.CreateBinding(new IDeviceParameter[] { vpSDMFrac, Parameters["Integer_Mode"], Parameters["N0_0_Modulus"] }, new IDeviceParameter[] { Parameters["N0_0_Fraction"] },
                new ActionConverter((provider, consumer) =>
                {
                    var FracN0 = provider.GetData<BigInteger>("N0_0_Fraction");
                    consumer.SetData(vpSDMFrac.UniqueId, FracN0);
                },
                (provider, consumer) =>
                {
                    bool intMode = provider.GetData<int>("Integer_Mode") == 0 ? false : true;
                    BigInteger R0Frac = provider.GetData<BigInteger>(vpSDMFrac.UniqueId);
                    BigInteger R0Mod = provider.GetData<BigInteger>("N0_0_Modulus");
                    bool validate = (R0Mod == 0) || intMode ? false : true;
                    if ((R0Frac >= R0Mod) && (validate))
                        throw new System.Exception("FRAC must not be greater than MOD!");
                    consumer.SetData("N0_0_Fraction", R0Frac);
                }
                ));
            // Same rule as the FRAC binding, applied when MOD is edited. Lowering MOD to a value
            // at or below the current FRAC throws in fractional mode.
            InternalParameterBindings.CreateBinding(new IDeviceParameter[] { vpSDMMod, Parameters["Integer_Mode"], Parameters["N0_0_Fraction"] }, new IDeviceParameter[] { Parameters["N0_0_Modulus"] },
                new ActionConverter((provider, consumer) =>
                {
                    var R0Mod = provider.GetData<BigInteger>("N0_0_Modulus");

                    consumer.SetData(vpSDMMod.UniqueId, R0Mod);
                },
                (provider, consumer) =>
                {
                    bool intMode = provider.GetData<int>("Integer_Mode") == 0 ? false : true;
                    BigInteger R0Mod = provider.GetData<BigInteger>(vpSDMMod.UniqueId);
                    BigInteger R0Frac = provider.GetData<BigInteger>("N0_0_Fraction");
                    bool validate = (R0Mod == 0) || intMode ? false : true;
                    if ((R0Frac >= R0Mod) && (validate))
                        throw new System.Exception("FRAC must not be greater than MOD");
                    consumer.SetData("N0_0_Modulus", R0Mod);
                }
                ));
            // Copies N0_0, FRAC, MOD and Integer_Mode into an AD9576FracNDivider and shows its
            // Divide value. The BigInteger fields pass through decimal before the ulong casts.
            InternalParameterBindings.CreateBinding(InternalParameters[vpFracNValue.UniqueId], new IDeviceParameter[] { Parameters["N0_0"], Parameters["N0_0_Fraction"], Parameters["N0_0_Modulus"], Parameters["Integer_Mode"] },
                new ActionConverter((provider, consumer) =>
                {
                    AD9576FracNDivider N0_0 = new AD9576FracNDivider();
                    var N0 = (decimal)provider.GetData<byte>("N0_0");
                    var N0FRAC = (decimal)provider.GetData<BigInteger>("N0_0_Fraction");
                    var N0MOD = (decimal)provider.GetData<BigInteger>("N0_0_Modulus");
                    var IntMode = provider.GetData<int>("Integer_Mode");
                    N0_0.N = (ulong)N0;
                    N0_0.FRAC = (ulong)N0FRAC;
                    N0_0.MOD = (ulong)N0MOD;
                    N0_0.IntegerMode = IntMode;
                    var res = N0_0.Divide.ToDecimal();
                    consumer.SetData(vpFracNValue.UniqueId, N0_0.Divide.ToDecimal());
                },
                (provider, consumer) =>
                {
                    return;
                }
                ));
            // Collects every field that affects the PLL0 feedback path into a FeedBackDivider and
            // stores its DivideValue. The result feeds the Fvco binding above.
            InternalParameterBindings.CreateBinding(
                InternalParameters[vpPll0_FBDiv_Value.UniqueId],
                new IDeviceParameter[] { Parameters["N0_0"], Parameters["N0_0_Fraction"], Parameters["N0_0_Modulus"], Parameters["Qzd_ratio"], Parameters["RF_Div0"], Parameters["N0_1"], Parameters["PLL0_Loop_Mode"], Parameters["Integer_Mode"] },
                new ActionConverter((provider, consumer) =>
                {
                    FeedBackDivider feedBackDigvider = new FeedBackDivider();
                    System.Numerics.BigInteger
                        ln0            = provider.GetData<byte>("N0_0"),     // 3~16
                        ln0_mod        = provider.GetData<System.Numerics.BigInteger>("N0_0_Modulus"),   // <4095 23-Bit
                        ln0_frac       = provider.GetData<System.Numerics.BigInteger>("N0_0_Fraction"),   // <MOD
                        ln0a           = provider.GetData<System.Numerics.BigInteger>("N0_1"),               // 1~4095
                        lqzd_ratio     = provider.GetData<byte>("Qzd_ratio"),   // 2, 3, 4, 6, 8, 12
                        lrf_div_0      = provider.GetData<int>("RF_Div0"),
                        PLL0_Loop_Mode = provider.GetData<int>("PLL0_Loop_Mode"),
                        Integer_Mode   = provider.GetData<int>("Integer_Mode");

                    feedBackDigvider.IntegerMode     = (int)Integer_Mode;
                    // The raw register value is cast straight to the dividerMode enum. Each field
                    // code therefore maps to the enum member with that numeric value.
                    FeedBackDivider.dividerMode mode = (FeedBackDivider.dividerMode)(int)PLL0_Loop_Mode;
                    feedBackDigvider.N               = (ulong)ln0;
                    feedBackDigvider.FRAC            = (ulong)ln0_frac;
                    feedBackDigvider.MOD             = (ulong)ln0_mod;
                    feedBackDigvider.N1a             = (int)ln0a;
                    feedBackDigvider.Qzd             = (byte)lqzd_ratio;
                    feedBackDigvider.M0              = (int)lrf_div_0;
                    feedBackDigvider.LoopMode        = mode;

                    var divvalue = feedBackDigvider.DivideValue.ToDecimal();
                    consumer.SetData(vpPll0_FBDiv_Value.UniqueId, feedBackDigvider.DivideValue.ToDecimal());
                },
                (provider, consumer) =>
                {
                    return;
                }
                ));
            // SDM Active is true only when FRAC is above zero and Integer_Mode is 0. The loop-mode
            // value read here does not change the result.
            InternalParameterBindings.CreateBinding(vpN0_SDM_Active, new IDeviceParameter[] { Parameters["N0_0_Fraction"], Parameters["Integer_Mode"], Parameters["PLL0_Loop_Mode"] },
                new ActionConverter((provider, consumer) =>
                {
                    bool res = false;
                    decimal Frac = (decimal)provider.GetData<BigInteger>("N0_0_Fraction");
                    int integerMode = provider.GetData<int>("Integer_Mode");
                    var loopMode = provider.GetData<int>("PLL0_Loop_Mode");
                    if ((Frac > 0) && (integerMode == 0))
                        res = true;
                    else
                        res = false;
                    consumer.SetData(vpN0_SDM_Active.UniqueId, res);

                }, (provider, consumer) =>
                {
                    return;
                }));
            // When CPU_PLL_REF_Selection is 1, the input is the Ref2 frequency; otherwise it is
            // the selected reference. The doubler, when on, ignores R1 and doubles that input.
            // Otherwise the input is divided by the table ratio; for example, 25 MHz at code 2
            // gives 25 / 1.5 ≈ 16.667 MHz, and code 0 gives 0 Hz.
            InternalParameterBindings.CreateBinding(Fin_pfd1, new IDeviceParameter[] { Parameters["CPU_PLL_REF_Selection"], Parameters["PLL1_Enable_X2"], vpFRef2, Fref_sel, vpR1_Div },
                new ActionConverter((provider, consumer) =>
                {
                    var cpu_ref_sel = provider.GetData<int>("CPU_PLL_REF_Selection");
                    var enable_X2 = provider.GetData<int>("PLL1_Enable_X2");
                    var ref_sel = provider.GetData<decimal>(vpFRef2.UniqueId);
                    var ref2 = provider.GetData<decimal>(Fref_sel.UniqueId);
                    int r1_div = provider.GetData<int>(vpR1_Div.UniqueId);
                    var refIn = (cpu_ref_sel == 1) ? ref_sel : ref2;
                    decimal calc = new decimal();
                    if (enable_X2 == 1)
                        calc = refIn * 2;
                    else
                    {
                        if (r1_div == 0)
                            calc = 0;
                        else
                            calc = refIn / (decimal)_R1DivValues[r1_div];
                    }
                    consumer.SetData(Fin_pfd1.UniqueId, calc);
                }, (provider, consumer) => { return; }));
            // The PLL1 VCO frequency is N1_Div times the PLL1 PFD input. For example, N1_Div 20
            // with a 25 MHz input gives 500 MHz.
            InternalParameterBindings.CreateBinding(Fvco1, new IDeviceParameter[] { Parameters["N1_Div"], Fin_pfd1, },
                new ActionConverter((provider, consumer) =>
                {
                    var N1_Div = provider.GetData<byte>("N1_Div");
                    var Fin = provider.GetData<decimal>(Fin_pfd1.UniqueId);
                    consumer.SetData(Fvco1.UniqueId, N1_Div*Fin);
                }, (provider, consumer) => { return; }));
            // Runs once, after every binding has been registered.
            InternalParameterBindings.RefreshBindings();
        }
        #endregion Methods

        #region Local methods
        /// <summary>
        /// The default value is the range minimum.
        /// </summary>
        private VirtualParameter<decimal> makeFrequencyParam(string Name, string uniqueID, decimal min, decimal max)
        {
            var Range = new VirtualRangeValidator<decimal>(min, max, Prefixes.None, Units.Hz);
            var param = new VirtualParameter<decimal>(Name, uniqueID, Range.Min, Range, Widgets.TextBox);
            InternalParameters.Add(param);
            return param;
        }

        private VirtualParameter<decimal> makeFrequencyParam(string Name, string uniqueID, decimal defaultValue, VirtualRangeValidator<decimal> rangeValidator)
        {
            var param = new VirtualParameter<decimal>(Name, uniqueID, defaultValue, rangeValidator, Widgets.TextBox);
            InternalParameters.Add(param);
            return param;
        }
        /// <summary>
        /// The default value is the validator's minimum.
        /// </summary>
        private VirtualParameter<decimal> makeFrequencyParam(string Name, string uniqueID, VirtualRangeValidator<decimal> rangeValidator)
        {
            var param = new VirtualParameter<decimal>(Name, uniqueID, rangeValidator.Min, rangeValidator, Widgets.TextBox);
            InternalParameters.Add(param);
            return param;
        }
        /// <summary>
        /// Reads the whole register map in one transaction with this chip as its context. Any
        /// exception recorded on the transaction is rethrown through TryThrow rather than ignored.
        /// </summary>
        private void ReadAllRegisters()
        {
            var stat_transaction = TransactionManager.TransactionBroker.Create<ReadRegisterMapTransaction>();
            stat_transaction.Context = this;
            TransactionManager.ExecuteTransaction(stat_transaction);
            if (stat_transaction.HasException)
            {
                stat_transaction.TryThrow();
            }
        }
        /// <summary>
        /// Returns false only when Integer_Mode is 0 while the loop mode is nonzero. For example,
        /// (0, 2) gives false, and (1, 2) or (0, 0) give true.
        /// </summary>
        private bool IntegerModeIsValid(int integerMode, int pll0_LoopMode)
        {
            if (integerMode == 0)
                if (pll0_LoopMode != 0)
                    return false;
            return true;
        }
        /// <summary>
        /// Unlike IntegerModeIsValid, this rejects only loop mode 1. Integer_Mode 0 with loop mode
        /// 2 passes here but fails IntegerModeIsValid.
        /// </summary>
        private void Validate_PLL0_N0_IntegerMode()
        {
            var integerMode = (int)Parameters["Integer_Mode"].Data;
            var pll0_LoopMode = (int)Parameters["PLL0_Loop_Mode"].Data;
            if ((integerMode == 0) && (pll0_LoopMode == 1))
                throw new System.InvalidOperationException("SDM should not be powered up in Deep Divide mode!");
        }
        #endregion Local methods
    }
}

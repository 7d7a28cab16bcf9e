/*
 * Wires the synthesizer's register fields and user-facing virtual parameters into a network of
 * bindings, so that changing one value recalculates the values derived from it.
 * InitializeParameters first looks up each register field by UniqueId. It then registers the
 * virtual parameters with InternalParameters and calls SetupBindings. Each binding pairs input
 * parameters with an ActionConverter whose first action calls a block method in the partial class;
 * that method reads the inputs and writes the outputs. The Mode parameter picks which VCOfreq
 * binding exists: one computes the INT/FRAC1/FRAC2/MOD2 words from VCOfreq, the other computes
 * VCOfreq back from those words. Changing Mode makes ModeSelect dispose InternalParameterBindings
 * and run SetupBindings again, so the bindings are rebuilt for the new mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;

namespace Chip.ADF4371
{
    /// <summary>
    /// Represents the ADF4371 RF Synthesizer with its register parameters,
    /// virtual parameters and the bindings between them.
    /// </summary>
    public sealed partial class ADF4371Chip : StandardMemoryChip
    {
        //defining pharsing variables. These are set to the word and bit value names in the memory map so that
        //they can be referenced in the impementation files by providing the string value.
        private IDeviceParameter<int> ref_doub;
        /// <summary>
        /// Doubler enable: RFoutFreqCal_16_32 reads 0 as a multiplier of 1 and any other value as
        /// 2, while CalQuadBiasBand sets the X2 bias and filter only when it equals exactly 1.
        /// </summary>
        private IDeviceParameter<int> x2;
        /// <summary>
        /// Quadrupler enable: 0 gives a multiplier of 1 and any other value gives 4 in
        /// RFoutFreqCal_16_32; CalQuadBiasBand acts only when it equals 1.
        /// </summary>
        private IDeviceParameter<int> x4;
        /// <summary>
        /// Reference divider R; PFDFreqCal treats 0 as 32, which keeps the PFD division from
        /// dividing by zero.
        /// </summary>
        private IDeviceParameter<byte> r_word;
        /// <summary>
        /// PFDFreqCal reads 0 as a divide-by-1 and any other value as a divide-by-2.
        /// </summary>
        private IDeviceParameter<int> rdiv2;
        /// <summary>
        /// Output divider select: a value n gives a divider of 2^n, and 7 is first mapped to 0
        /// (divider 1). For example, 3 gives 8, so a 5 GHz VCO yields 625 MHz on the 8 RF output.
        /// </summary>
        private IDeviceParameter<int> out_div;
        /// <summary>
        /// SDFrac0Cal sets this, together with ldp, to 1 only when FRAC1WORD and FRAC2WORD are both
        /// zero, and sets both to 0 otherwise.
        /// </summary>
        private IDeviceParameter<int> sd_en_frac0;
        private IDeviceParameter<int> ldp;
        /// <summary>
        /// VarModCal sets this to 1 whenever FRAC2WORD is nonzero and to 0 otherwise.
        /// </summary>
        private IDeviceParameter<int> var_mod;
        /// <summary>
        /// BleedCal clears this only when both fractional words are zero, so an integer-N setting
        /// turns bleed off.
        /// </summary>
        private IDeviceParameter<int> bleed_en;
        /// <summary>
        /// These four words define N = INT + (FRAC1 + FRAC2/MOD2) / 2^25; for example, INT 50,
        /// FRAC1 16777216 and FRAC2 0 give N = 50.5.
        /// </summary>
        private IDeviceParameter<BigInteger> int_word;
        private IDeviceParameter<BigInteger> frac1word;
        private IDeviceParameter<BigInteger> frac2word;
        /// <summary>
        /// MOD2 is the divisor in both NCalc and VcoFreqCal, so it must be nonzero when those run;
        /// AutoFreqCal writes at least 1.
        /// </summary>
        private IDeviceParameter<BigInteger> mod2word;
        /// <summary>
        /// CalculateBleed sets this to round(4 · PFD/VCO · (CP_CURRENT + 1) · 93.33). For example,
        /// 100 MHz PFD, 5 GHz VCO and CP_CURRENT 0 give 7.47, so the field is set to 7.
        /// </summary>
        private IDeviceParameter<byte> bleed_icp;
        private IDeviceParameter<int> cp_current;
        /// <summary>
        /// The X4 bias and band pair is chosen by CalQuadBiasBand from the 32 RF output frequency,
        /// which is split into bands from 16 GHz to 32 GHz.
        /// </summary>
        private IDeviceParameter<int> quad_bias;
        private IDeviceParameter<int> quad_filter;
        /// <summary>
        /// With X2 enabled, CalQuadBiasBand always writes a bias of 3 and picks the filter from the
        /// 16 RF output frequency. The filter code falls from 7 below 8.4 GHz to 0 at 14.5 GHz and
        /// above.
        /// </summary>
        private IDeviceParameter<int> x2_bias;
        private IDeviceParameter<int> x2_filter;
        private IDeviceParameter<int> tracking_mux_sel;
        /// <summary>
        /// calCalculation sets this to ceil(PFD / 2.4 MHz), clamped to 1..255, halving the PFD
        /// first when it is above 125 MHz; for example, a 100 MHz PFD gives ceil(41.67) = 42.
        /// </summary>
        private IDeviceParameter<byte> vco_band_div;
        private IDeviceParameter<BigInteger> timeout;
        /// <summary>
        /// Set to ceil(PFD · 2e-5 / 1024), clamped to 2..31; for example, a 100 MHz PFD gives
        /// ceil(1.95) = 2.
        /// </summary>
        private IDeviceParameter<byte> synth_lock_timeout;
        /// <summary>
        /// Set to ceil(PFD · 5e-5 / 1024), clamped to 2..31; for example, a 100 MHz PFD gives
        /// ceil(4.88) = 5.
        /// </summary>
        private IDeviceParameter<byte> vco_alc_timeout;
        /// <summary>
        /// Looked up under the CLK1_DIV field. CalculateResyncTimeout divides this value by the PFD
        /// in MHz and rounds to three decimals; for example, 1000 at 100 MHz gives 10.
        /// </summary>
        private IDeviceParameter<BigInteger> phase_resync;
        /// <summary>
        /// CalculateADC_CLK sets this to round((PFD/100 kHz − 2)/4) with midpoints rounded away
        /// from zero, capped at 255, halving PFD above 125 MHz; for example, 100 MHz gives 249.5,
        /// which is set to 250.
        /// </summary>
        private IDeviceParameter<byte> adc_clk_div;
        /// <summary>
        /// BandCalc maps this readback to VCOCore as follows: up to 511 gives 1, 512–767 gives 2,
        /// 1024–1279 gives 3, and 2048 or more gives 4. Values between those ranges leave VCOCore
        /// as it was.
        /// </summary>
        private IDeviceParameter<BigInteger> VCOData;
        private IDeviceParameter<int> coupledVCO;
        private IDeviceParameter<int> mux_en;
        /// <summary>
        /// When this is 0 the auxiliary output frequency is 0. When it is 1, AUX_FREQ_SEL 0 gives
        /// VCO divided by the output divider, and any other value gives the undivided VCO
        /// frequency.
        /// </summary>
        private IDeviceParameter<int> pdb_aux;
        private IDeviceParameter<int> aux_freq_sel;
        /// <summary>
        /// RFoutFreqCal_8 writes VCO/divider when this is 1 and 0 when it is 0; for any other value
        /// it leaves RFoutFreq_8 untouched.
        /// </summary>
        private IDeviceParameter<int> rf_en;
        /// <summary>
        /// When this is 0, AutoFreqCal divides the VCO frequency by the output divider before
        /// dividing by the PFD, and VcoFreqCal multiplies by that divider again, so the two stay
        /// inverse.
        /// </summary>
        private IDeviceParameter<int> fb_sel;

        /// <summary>
        /// Defining virtual parameters that apply to drop box output selection and write data input.
        /// </summary>
        private readonly VirtualParameter<decimal> RefFreq = new VirtualParameter<decimal>("Reference frequency", "RefFreq", 100000000, Widgets.TextBox);
        /// <summary>
        /// Derived by PFDFreqCal as RefFreq · doubler / RDIV2 / R; for example, 100 MHz with the
        /// doubler off, RDIV2 off and R = 1 gives 100 MHz.
        /// </summary>
        private readonly VirtualParameter<decimal> PFDFreq = new VirtualParameter<decimal>("PFD frequency", "PFDFreq", 100000000, Widgets.TextBox);
        /// <summary>
        /// Twice the VCO frequency when X2 is enabled, otherwise 0.
        /// </summary>
        private readonly VirtualParameter<decimal> RFoutFreq_16 = new VirtualParameter<decimal>("16 RF Out", "RFoutFreq16", 0, Widgets.TextBox);
        /// <summary>
        /// Four times the VCO frequency when X4 is enabled, otherwise 0.
        /// </summary>
        private readonly VirtualParameter<decimal> RFoutFreq_32 = new VirtualParameter<decimal>("32 RF Out", "RFoutFreq32", 0, Widgets.TextBox);
        private readonly VirtualParameter<decimal> RFoutFreq_8 = new VirtualParameter<decimal>("8 RF Out", "RFoutFreq8", 5000000000, Widgets.TextBox);
        private readonly VirtualParameter<decimal> Aux_RFoutFreq_8 = new VirtualParameter<decimal>("Auxiliary  8 RF Out", "AuxRFoutFreq8", 0, Widgets.TextBox); 
        /// <summary>
        /// In auto mode this is the user's input that drives the word calculation. In manual mode
        /// it is the result rebuilt from the words and the PFD.
        /// </summary>
        private readonly VirtualParameter<decimal> VCOfreq = new VirtualParameter<decimal>("VCO frequency", "VCOfreq", 5000000000, Widgets.TextBox);
        private readonly VirtualParameter<decimal> NValue = new VirtualParameter<decimal>("N Value", "N", 50, Widgets.TextBox);
        private readonly VirtualParameter<bool> PFDFreqFlag = new VirtualParameter<bool>("FCheck PFD>125M", "PFDFreqFlag", false, Widgets.TextBox);
        /// <summary>
        /// Convert.ToBoolean treats any nonzero value as auto mode (frequency to words) and 0 as
        /// manual mode (words to frequency); the default of 1 starts in auto mode.
        /// </summary>
        private readonly VirtualParameter<decimal> Mode = new VirtualParameter<decimal>("Calc mode", "Mode", 1, Widgets.ComboBox);
        /// <summary>
        /// SetupBindings sets this to mirror the mode, writing 0 in manual mode and 1 in auto mode.
        /// </summary>
        private readonly VirtualParameter<decimal> Boxy = new VirtualParameter<decimal>("Boxybox", "Box", 1, Widgets.ComboBox);
        private readonly VirtualParameter<decimal> ADCAutoEn = new VirtualParameter<decimal>("ADCClockAutoset", "ADCAutoEn", 1, Widgets.ComboBox);
        /// <summary>
        /// Total calibration time in microseconds. It is the lock time (SYNTH_LOCK_TIMEOUT·1024 +
        /// TIMEOUT)/PFD, plus 11 band steps of 16·VCO_BAND_DIV/PFD, plus 63 ALC steps of
        /// (VCO_ALC_TIMEOUT·1024 + TIMEOUT)/PFD.
        /// </summary>
        private readonly VirtualParameter<double> TotCalt = new VirtualParameter<double>("Total Cal Time", "TotCalTime", 3321.2, Widgets.TextBox);
        private readonly VirtualParameter<decimal> ResyncTimeout = new VirtualParameter<decimal>("Resync Timeout", "ResyncTimeout", 1, Widgets.TextBox);
        /// <summary>
        /// SetR10 keeps the low 8 bits of the integer word; for example, INT 300 gives 0x2C.
        /// </summary>
        private readonly VirtualParameter<int> R10 = new VirtualParameter<int>("Register10Data", "R10Data", 50, Widgets.HexTextBox);
        private readonly VirtualParameter<decimal> TempDegC = new VirtualParameter<decimal>("Temperature Deg C", "TempDegC", 50, Widgets.TextBox);
        private readonly VirtualParameter<decimal> LockStatusRB = new VirtualParameter<decimal>("Lock Status Check", "LockStatusCheck", 0, Widgets.TextBox);
        /// <summary>
        /// The sweep and calibration-bypass values are registered with no binding, so nothing in
        /// this class recalculates them.
        /// </summary>
        private readonly VirtualParameter<decimal> SweepStartVCOfreq = new VirtualParameter<decimal>("VCO Start Freq", "VCOstartfreq", 5000000000, Widgets.TextBox);
        private readonly VirtualParameter<decimal> SweepStopVCOfreq = new VirtualParameter<decimal>("VCO Stop Freq", "VCOstopfreq", 5100000000, Widgets.TextBox);
        private readonly VirtualParameter<int> SweepTimeDelay = new VirtualParameter<int>("Sweep Time Delay", "SweepTimeDelay", 100, Widgets.TextBox);
        private readonly VirtualParameter<decimal> SweepCurrFreq = new VirtualParameter<decimal>("Sweep Current Freq", "SweepCurrFreq", 5000000000, Widgets.TextBox);
        private readonly VirtualParameter<decimal> FreqSpacing = new VirtualParameter<decimal>("Sweep Freq Spacing", "SweepFreqSpacing", 1000000, Widgets.TextBox);
        private readonly VirtualParameter<decimal> VCOCalStartFreq = new VirtualParameter<decimal>("Cal Bypass Start Freq", "BypassStartFreq", 5000000000, Widgets.TextBox);
        private readonly VirtualParameter<decimal> VCOCalStopFreq = new VirtualParameter<decimal>("Cal Bypass Stop Freq", "BypassStopFreq", 5100000000, Widgets.TextBox);
        private readonly VirtualParameter<decimal> VCOCalStepSize = new VirtualParameter<decimal>("Cal Bypass Step Size", "BypassStepSize", 1000000, Widgets.TextBox);
        private readonly VirtualParameter<decimal> VCOCalSteps = new VirtualParameter<decimal>("Cal Bypass Steps", "BypassSteps", 50, Widgets.TextBox);
        private readonly VirtualParameter<decimal> VCOCore = new VirtualParameter<decimal>("VCOCore", "Core", 1, Widgets.HexTextBox);
        private readonly VirtualParameter<decimal> AutoRB = new VirtualParameter<decimal>("Automatic Readback", "AutoReadback", 0, Widgets.ComboBox);
        private readonly VirtualParameter<int> CalBypassWriteIteration = new VirtualParameter<int>("Cal Bypass Curr Iteration", "CalCurrIt", 0, Widgets.TextBox);
        /// <summary>
        /// The table columns carry range validators; the VCO frequency column is bounded from 4e9
        /// to 8e9, and the core, band and bias columns from 0 to 4, 0 to 255 and 0 to 15.
        /// </summary>
        private readonly VirtualParameter<decimal> TableVCOFreqColumn = new VirtualParameter<decimal>("VCO Frequency", "VCOFreqTable", 5000000000, new VirtualRangeValidator<decimal>(4000000000, 8000000000, 1), Widgets.None);
        private readonly VirtualParameter<decimal> TableVCOCoreColumn = new VirtualParameter<decimal>("VCO Core", "VCOCoreTable", 2, new VirtualRangeValidator<decimal>(0, 4, 1), Widgets.None);
        private readonly VirtualParameter<decimal> TableVCOBandColumn = new VirtualParameter<decimal>("VCO Band", "VCOBandTable", 130, new VirtualRangeValidator<decimal>(0, 255, 1), Widgets.None);
        private readonly VirtualParameter<decimal> TableVCOBiasColumn = new VirtualParameter<decimal>("VCO Bias", "VCOBiasTable", 5, new VirtualRangeValidator<decimal>(0, 15, 1), Widgets.None);
        private readonly VirtualParameter<int> ColumnSelectionIndex = new VirtualParameter<int>("Column Selection Index", "ColumnIndex", 0, Widgets.None);
        private readonly VirtualParameter<decimal> ColumnDisplayData = new VirtualParameter<decimal>("Column Data Display", "ColumnData", 0, Widgets.None);
       
        private readonly VirtualParameter<decimal> NumberOfBands = new VirtualParameter<decimal>("Number of bands", "NumbOfBands", 2, Widgets.TextBox);
        private readonly VirtualParameter<int> FreqCountIteration = new VirtualParameter<int>("Freq Count Curr Iteration", "FreqCountCurrIt", 0, Widgets.TextBox);

        private readonly VirtualParameter<bool> TempRBVisibility = new VirtualParameter<bool>("Temp Read Back Visibility", "TRB_Visibility", false, Widgets.TextBox);

        /// <summary>
        /// Registers defined virtual parameters for consumption by child views.
        /// </summary>
        protected override void InitializeParameters()
        {
            // Defining pharsed parameters that parse for parameters contained in the register space.
            // These are found by their string title and assigned onto the local variables that were preset at the top. 
            var CalTable = new CsvParameter("Table Data", "table-data", string.Empty);

            // Each lookup uses LINQ First, which throws InvalidOperationException when no
            // parameter has that UniqueId with the matching type argument. The field types
            // therefore have to agree with the register map.
            ref_doub = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "REF_DOUB");
            x2 = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "X2_EN");
            x4 = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "X4_EN");
            r_word = Parameters.OfType<IDeviceParameter<byte>>().First(o => o.UniqueId == "R_WORD");
            rdiv2 = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "RDIV2");
            out_div = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "DIV_SEL");
            sd_en_frac0 = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "SD_EN_FRAC0");
            ldp = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "LDP");
            var_mod = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "VAR_MOD_EN");
            bleed_en = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "BLEED_EN");
            frac1word = Parameters.OfType<IDeviceParameter<BigInteger>>().First(o => o.UniqueId == "FRAC1WORD");
            frac2word = Parameters.OfType<IDeviceParameter<BigInteger>>().First(o => o.UniqueId == "FRAC2WORD");
            mod2word = Parameters.OfType<IDeviceParameter<BigInteger>>().First(o => o.UniqueId == "MOD2WORD");
            int_word = Parameters.OfType<IDeviceParameter<BigInteger>>().First(o => o.UniqueId == "BIT_INTEGER_WORD");
            bleed_icp = Parameters.OfType<IDeviceParameter<byte>>().First(o => o.UniqueId == "BLEED_ICP");
            cp_current = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "CP_CURRENT");
            quad_bias = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "BIAS_X4");
            quad_filter = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "BAND_SEL_X4");
            x2_bias = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "BIAS_SEL_X2");
            x2_filter = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "BAND_SEL_X2");
            tracking_mux_sel = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "TRACKING_FILTER_MUX_SEL");
            vco_band_div = Parameters.OfType<IDeviceParameter<byte>>().First(o => o.UniqueId == "VCO_BAND_DIV");
            timeout = Parameters.OfType<IDeviceParameter<BigInteger>>().First(o => o.UniqueId == "TIMEOUT");
            synth_lock_timeout = Parameters.OfType<IDeviceParameter<byte>>().First(o => o.UniqueId == "SYNTH_LOCK_TIMEOUT");
            vco_alc_timeout = Parameters.OfType<IDeviceParameter<byte>>().First(o => o.UniqueId == "VCO_ALC_TIMEOUT");
            phase_resync = Parameters.OfType<IDeviceParameter<BigInteger>>().First(o => o.UniqueId == "CLK1_DIV");
            adc_clk_div = Parameters.OfType<IDeviceParameter<byte>>().First(o => o.UniqueId == "ADC_CLK_DIVIDER");
            VCOData = Parameters.OfType<IDeviceParameter<BigInteger>>().First(o => o.UniqueId == "VCO_DATA_READBACK");
            coupledVCO = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "Coupled_VCO");
            mux_en = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "MUXOUT_EN");
            pdb_aux = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "PDB_AUX");
            aux_freq_sel = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "AUX_FREQ_SEL");
            rf_en = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "RF_EN");
            fb_sel = Parameters.OfType<IDeviceParameter<int>>().First(o => o.UniqueId == "FB_SEL");

            //Adding calculated virtual parameters
            InternalParameters.Add(RefFreq);
            // Every virtual parameter has to be added to InternalParameters before SetupBindings
            // refers to it in a binding.
            InternalParameters.Add(PFDFreq);
            InternalParameters.Add(RFoutFreq_16);
            InternalParameters.Add(RFoutFreq_32);
            InternalParameters.Add(RFoutFreq_8);
            InternalParameters.Add(Aux_RFoutFreq_8);
            InternalParameters.Add(VCOfreq);
            InternalParameters.Add(NValue);
            InternalParameters.Add(PFDFreqFlag);
            InternalParameters.Add(TempRBVisibility);
            InternalParameters.Add(Mode);
            InternalParameters.Add(Boxy);
            InternalParameters.Add(ADCAutoEn);
            InternalParameters.Add(TotCalt);
            InternalParameters.Add(ResyncTimeout);
            InternalParameters.Add(R10);
            InternalParameters.Add(TempDegC);
            InternalParameters.Add(LockStatusRB);

            //Adding time and sweep parameters that do not need to require bindings
            InternalParameters.Add(SweepStartVCOfreq);
            InternalParameters.Add(SweepStopVCOfreq);
            InternalParameters.Add(SweepTimeDelay);
            InternalParameters.Add(SweepCurrFreq);
            InternalParameters.Add(FreqSpacing);
            InternalParameters.Add(VCOCalStartFreq);
            InternalParameters.Add(VCOCalStopFreq);
            InternalParameters.Add(VCOCalStepSize);
            InternalParameters.Add(VCOCalSteps);
            InternalParameters.Add(VCOCore);
            InternalParameters.Add(AutoRB);
            InternalParameters.Add(CalBypassWriteIteration);

            // Defining CAL Bypass parameter columns that do not require bindings. 
            InternalParameters.Add(CalTable);
            // The CSV table parameter is added ahead of the column parameters that describe its
            // rows.
            InternalParameters.Add(TableVCOFreqColumn);
            InternalParameters.Add(TableVCOCoreColumn);
            InternalParameters.Add(TableVCOBandColumn);
            InternalParameters.Add(TableVCOBiasColumn);
            InternalParameters.Add(ColumnSelectionIndex);
            InternalParameters.Add(ColumnDisplayData);
            InternalParameters.Add(NumberOfBands);
            InternalParameters.Add(FreqCountIteration);

            // This must come after the lookups above, because every binding captures these fields
            // and would otherwise hold nulls.
            SetupBindings();
        }

        /// <summary>
        /// Creates the bindings between the parameters and the block methods.
        /// </summary>
        private void SetupBindings()
        {
            //Adding NValue_binding here
            var CalcNIn = new List<IDeviceParameter>
            {
                int_word,
                frac1word,
                frac2word,
                mod2word
            };

            // Any change to the four N words reruns NCalc, which writes NValue; the reverse action
            // does nothing.
            InternalParameterBindings.CreateBinding(NValue, CalcNIn, new ActionConverter(
                (provider, consumer) => NCalc(),
                (provider, consumer) => { }
            ));


            ///Converter for RFoutfreq Calc
            var CalcRFIn8 = new List<IDeviceParameter>
            {
                out_div,
                VCOfreq,
                rf_en
            };

            /// Binding 8 in
            InternalParameterBindings.CreateBinding(out_div, CalcRFIn8, new ActionConverter(
                (provider, consumer) => RFoutFreqCal_8(provider, consumer),
                (provider, consumer) => Blank(provider, consumer)
            ));;

            // RFoutFreqCal_8 and the auxiliary and 16/32 calculations are each bound with out_div
            // as the bound parameter and run their block method when their listed inputs change.
            // Blank is the reverse action.
            var CalcAuxRFIn8 = new List<IDeviceParameter>
            {
                out_div,
                pdb_aux,
                aux_freq_sel,
                VCOfreq
            };

            /// Binding 8
            InternalParameterBindings.CreateBinding(out_div, CalcAuxRFIn8, new ActionConverter(
                (provider, consumer) => AuxRFoutFreqCal_8(provider, consumer),
                (provider, consumer) => Blank(provider, consumer)
            )); ;

            // The output divider appears in this list even though RFoutFreqCal_16_32 reads only
            // VCOfreq, x2 and x4.
            var CalcRFIn_16_32 = new List<IDeviceParameter>
            {
                out_div,
                VCOfreq,
                x2,
                x4
            };

            /// Binding 16 and 32 out
            InternalParameterBindings.CreateBinding(out_div, CalcRFIn_16_32, new ActionConverter(
                (provider, consumer) => RFoutFreqCal_16_32(provider, consumer),
                (provider, consumer) => Blank(provider, consumer)
            )); ;

            /// Converter for PFD Freq calc 
            var CalcPFDIn = new List<IDeviceParameter>
            {
                ref_doub,
                r_word,
                rdiv2,
                RefFreq
            };

            // A change to the reference, doubler, RDIV2 or R word recomputes PFDFreq, which in
            // turn feeds most of the bindings that follow.
            InternalParameterBindings.CreateBinding(PFDFreq, CalcPFDIn, new ActionConverter(
                 (provider, consumer) => PFDFreqCal(provider, consumer),
                 (provider, consumer) => Blank(provider, consumer)
                 ));


            //VCO Calibration time calculations

            var InputCalc = new List<IDeviceParameter>
            {
                PFDFreq
                ,VCOfreq
            };

            // These four register fields are written together by calCalculation and share the same
            // PFD halving above 125 MHz.
            var OutputCalc = new List<IDeviceParameter>
            {
                vco_band_div,
                timeout,
                synth_lock_timeout,
                vco_alc_timeout
            };

            // The reverse action calls ManualCal, whose body is empty.
            InternalParameterBindings.CreateBinding(OutputCalc, InputCalc, new ActionConverter(
                (provider, consumer) => calCalculation(provider, consumer),
                (provider, consumer) => ManualCal(provider, consumer)
            )); ;

            //Data Calculation Time To display in a read back, 

            InternalParameterBindings.CreateBinding(TotCalt, new IDeviceParameter[] {
                vco_band_div,
                timeout,
                synth_lock_timeout,
                vco_alc_timeout,
                PFDFreq,
                VCOfreq
            }, new ActionConverter(
               (provider, consumer) => CalculateTotalCalTime(),
               (provider, consumer) => { }
            ));



            //PHase resync timeout calculation
            InternalParameterBindings.CreateBinding(ResyncTimeout, new IDeviceParameter[] {
                phase_resync,
                PFDFreq

            }, new ActionConverter(
               (provider, consumer) => CalculateResyncTimeout(),
               (provider, consumer) => { }
            ));



            //Charge pump Bleed setting
            var CPBleed = new List<IDeviceParameter>
            {
                PFDFreq,
                NValue,
                cp_current
            };

            // CalculateBleed reads PFDFreq, VCOfreq and cp_current to produce the bleed current.
            InternalParameterBindings.CreateBinding(bleed_icp, CPBleed, new ActionConverter(
                   (provider, consumer) => CalculateBleed(),
                   (provider, consumer) => { }
                   ));



          

            //Quad Bias and Band select
            var OutResInput = new List<IDeviceParameter>
            {
                VCOfreq
            };

            // CalQuadBiasBand writes these two fields and also x2_bias and x2_filter, using
            // RFoutFreq_16 and RFoutFreq_32 rather than VCOfreq directly.
            var OutResOutput = new List<IDeviceParameter>
            {
                quad_bias,
                quad_filter
            };

            // A 32 RF frequency outside 16–32 GHz matches no X4 band, so the X4 bias and filter
            // keep their previous values.
            InternalParameterBindings.CreateBinding(OutResOutput, OutResInput, new ActionConverter(
                (provider, consumer) => CalQuadBiasBand(),
                (provider, consumer) => { }
            )); ;




            //ADC_CLK Divider Auto Set
            InternalParameterBindings.CreateBinding(adc_clk_div, new[] {
                PFDFreq

            }, new ActionConverter(
               (provider, consumer) => CalculateADC_CLK(),
               (provider, consumer) => { }
            ));





            //SD_EN_FRAC0
            var inSD_EN_FRAC0 = new List<IDeviceParameter>
            {
                frac1word,
                frac2word
            };

            // The sigma-delta FRAC0, variable modulus and bleed enable bindings all take the same
            // two fractional words as inputs and write single flag fields.
            InternalParameterBindings.CreateBinding(sd_en_frac0, inSD_EN_FRAC0, new ActionConverter(
                (provider, consumer) => SDFrac0Cal(),
                (provider, consumer) => { }
            ));


            //var_mod
            var inVarMod = new List<IDeviceParameter>
            {
                frac1word,
                frac2word
            };

            // VarModCal reads only FRAC2WORD, although FRAC1WORD is also listed as an input.
            InternalParameterBindings.CreateBinding(var_mod, inVarMod, new ActionConverter(
                (provider, consumer) => VarModCal(),
                (provider, consumer) => { }
            ));

            //BLEED_EN
            var inBLEED_EN = new List<IDeviceParameter>
            {
                frac1word,
                frac2word
            };

            // BleedCal writes 0 only when FRAC1WORD and FRAC2WORD are both zero, so any fractional
            // part turns bleed on.
            InternalParameterBindings.CreateBinding(bleed_en, inBLEED_EN, new ActionConverter(
                (provider, consumer) => BleedCal(),
                (provider, consumer) => { }
            ));

            //For VCO Core
            InternalParameterBindings.CreateBinding(VCOCore, new[] {
                VCOData

            }, new ActionConverter(
               (provider, consumer) => BandCalc(),
               (provider, consumer) => { }
            ));

            //This binding rebuilds the bindings when the calc mode changes
            var modeBinding = new List<IDeviceParameter>
            {
                Mode      //toggle variable "mode"
            };

            // Mode is both the target and the only input. Changing it runs ModeSelect, which
            // disposes InternalParameterBindings and calls this method again, so the
            // mode-dependent branch below is rebuilt from the new value.
            InternalParameterBindings.CreateBinding(Mode, modeBinding, new ActionConverter(
                (provider, consumer) => ModeSelect(provider, consumer),
                (provider, consumer) => Blank(provider, consumer)
            ));

            //Mode Selection toggles for frequency/register writes
            var modeIn = Convert.ToBoolean(Mode.Data);
            // Only one of the two VCOfreq bindings below is created per call, which prevents the
            // words-to-frequency and frequency-to-words calculations from both being bound at
            // once.
            if (modeIn == false)
            {
                Boxy.Data = 0;

                // Manual mode: a change to any N word or to the PFD reruns VcoFreqCal, which
                // computes VCO = PFD · N, times 2^DIV_SEL when FB_SEL is 0.
                var NWordFreqCalc = new List<IDeviceParameter>
                {
                    int_word,
                    frac1word,
                    frac2word,
                    mod2word,
                    PFDFreq
                };

                //Freq Calc From N values
                InternalParameterBindings.CreateBinding(VCOfreq, NWordFreqCalc, new ActionConverter(
                (provider, consumer) => VcoFreqCal(provider, consumer),
                (provider, consumer) => Blank(provider, consumer)
                )); ;

            }
            else if (modeIn == true)
            {
                Boxy.Data = 1;

                // Auto mode: AutoFreqCal splits VCO/PFD into INT and FRAC1, then looks for the
                // smallest MOD2 up to 16383 that makes the remainder whole. It then reduces MOD2
                // and FRAC2 by their GCD. For example, 5 GHz at 100 MHz gives INT 50, FRAC1 0,
                // FRAC2 0 and MOD2 1.
                var FreqNCalc = new List<IDeviceParameter>
                {
                    VCOfreq,
                    PFDFreq,
                    fb_sel,
                    out_div
                };

                //N Calculation
                InternalParameterBindings.CreateBinding(VCOfreq, FreqNCalc, new ActionConverter(
                (provider, consumer) => AutoFreqCal(provider, consumer),
                (provider, consumer) => Blank(provider, consumer)
                )); ;

            }

            //Compute register 10 values
            InternalParameterBindings.CreateBinding(R10, new[] {
                int_word
            }, new ActionConverter(
               (provider, consumer) => SetR10(),
               (provider, consumer) => { }
            ));


        }



    }

   
}

/*
 * Layers virtual parameters over the chip's register memory map so a user interface can show and
 * edit clocks, NCO frequencies, gains, currents and mode choices in physical units instead of raw
 * register codes. InitializeParameters runs the base setup and then adds the virtual parameters.
 * It creates bindings whose ActionConverter lambdas turn register values into display values and,
 * where a second lambda is given, turn them back. The NCO and hop conversions fetch the
 * SetupDACCLK parameter each time they run, so they use the DAC clock current at that moment. The
 * NCO mode selector pushes one row of a lookup table into several registers and keeps each DAC
 * page's NCO enable value in PreNcoStat between mode changes.
 */
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Evaluation.Control;
using System;
using System.Linq;
using DortaTor.Csa.Validation;
using System.Numerics;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Classes;
using DortaTor.Csa.UI;

namespace Chip.AD9172
{
    /// <summary>
    /// Defines the Chip for the AD9172 DAC.
    /// </summary>
    public sealed class AD9172Chip : StandardMemoryChip
    {
        /// <summary>
        /// Hands the base class the register controller through which this chip's memory-map
        /// accesses go; its numeric and boolean arguments are passed as they stand.
        /// </summary>
        public AD9172Chip() : base(new RaldarenSpiExtendedRegisterController(16,8,false,false,64))
        {

        }

        #region --- Virtual Parameters ---

        /// <summary>
        /// 0x03 &lt;&lt; 1 is 0x06, a two-bit mask over bits 1 and 2, while the next mask, 0x01
        /// &lt;&lt; 1, is 0x02, bit 1 alone.
        /// </summary>
        private const int DDSC_MSK = 0x03 << 1;
        private const int DDSM_MSK = 0x01 << 1;
        /// <summary>
        /// Hop slots per DAC page. It sizes setupFTWFFH to 2 × 31 parameters and bounds the loop in
        /// fFHNCOParameterBinding, which searches registers DDSM_Hopf_FTW1 through DDSM_Hopf_FTW31.
        /// Changing it changes both the parameter ids created and the register ids looked up.
        /// </summary>
        private const int FFH_FTW_COUNT = 31;


        /// <summary>
        /// FDAC is the source for Fs/2, Fs/4, Fs/8, FVco and FPfd, and for FClk when the
        /// synthesizer is off, through the bindings in CreateChipFrequencyParameters. With the
        /// default 2000, Fs/2 reads 1000, Fs/4 500 and Fs/8 250.
        /// </summary>
        readonly VirtualParameter<decimal> fDacParameter = new VirtualParameter<decimal>("FDAC", "FDAC", 2000m, Widgets.Text);
        private const string FDacParameterId = "FDAC";
        readonly VirtualParameter<decimal> fClkParameter = new VirtualParameter<decimal>("FClk", "FClk", 0, Widgets.Text);
        private const string FClkParameterId = "FClk";
        readonly VirtualParameter<decimal> fVcoParameter = new VirtualParameter<decimal>("FVco", "FVco", 0, Widgets.Text);
        private const string FVcoParameterId = "FVco";
        readonly VirtualParameter<decimal> fPfdParameter = new VirtualParameter<decimal>("FPfd", "FPfd", 0, Widgets.Text);
        private const string FPfdParameterId = "FPfd";

        /// <summary>
        /// DAC clock used by every NCO and hop-frequency conversion here. Those converters look it
        /// up by the id "virtual-parameter-SetupDACCLK" when they run, rather than capturing this
        /// field. Its validator spans 100000000 to 12500000000, and the default sits at the lower
        /// bound.
        /// </summary>
        readonly VirtualParameter<decimal> SetupDACCLK = new VirtualParameter<decimal>("SetupDACCLK", "SetupDACCLK", 100000000, new VirtualRangeValidator<decimal>(100000000, 12500000000, 1), Widgets.Text);
        readonly VirtualParameter<decimal> SetupMaxDataRate = new VirtualParameter<decimal>("SetupMaxDataRate", "SetupMaxDataRate", 0, Widgets.Text);
        readonly VirtualParameter<decimal> SetupLaneRate = new VirtualParameter<decimal>("SetupLaneRate", "SetupLaneRate", 0, Widgets.Label);
        readonly VirtualParameter<decimal> SetupInputDataRate = new VirtualParameter<decimal>("SetupInputDataRate", "SetupInputDataRate", 368640000, Widgets.Text);
        readonly VirtualParameter<bool> SetupEnablePll = new VirtualParameter<bool>("SetupEnablePLL", "SetupEnablePLL", false, Widgets.Checkbox);
        /// <summary>
        /// Reference clock entry, validated between 25000000 and 3080000000 with a default of
        /// 122880000.
        /// </summary>
        readonly VirtualParameter<decimal> SetupRealRefClk = new VirtualParameter<decimal>("SetupRealRefClk", "SetupRealRefClk", 122880000, new VirtualRangeValidator<decimal>(25000000, 3080000000, 1), Widgets.Text);
        readonly VirtualParameter<int> SetupDivisor_M = new VirtualParameter<int>("SetupDivisor_M", "SetupDivisor_M", 1, Widgets.Numeric);
        readonly VirtualParameter<int> SetupDivisor_N = new VirtualParameter<int>("SetupDivisor_N", "SetupDivisor_N", 0x0C, Widgets.Numeric);
        readonly VirtualParameter<int> SetupXenonMode = new VirtualParameter<int>("SetupXenonMode", "SetupXenonMode", 0, Widgets.Numeric);
        readonly VirtualParameter<int> M_NAME = new VirtualParameter<int>("M_NAME", "M_NAME", 0, Widgets.Numeric);
        readonly VirtualParameter<int> L_NAME = new VirtualParameter<int>("L_NAME", "L_NAME", 0, Widgets.Numeric);
        readonly VirtualParameter<int> S_NAME = new VirtualParameter<int>("S_NAME", "S_NAME", 0, Widgets.Numeric);
        readonly VirtualParameter<int> F_NAME = new VirtualParameter<int>("F_NAME", "F_NAME", 0, Widgets.Numeric);
        readonly VirtualParameter<int> K_NAME = new VirtualParameter<int>("K_NAME", "K_NAME", 0, Widgets.Numeric);
        readonly VirtualParameter<int> N_NAME = new VirtualParameter<int>("N_NAME", "N_NAME", 0, Widgets.Numeric);
        readonly VirtualParameter<int> NP_NAME = new VirtualParameter<int>("NP_NAME", "NP_NAME", 0, Widgets.Numeric);
        readonly VirtualParameter<bool> SetupDCTestModeEn = new VirtualParameter<bool>("SetupDCTestModeEn", "SetupDCTestModeEn", false, Widgets.Checkbox);
        /// <summary>
        /// Per-channel DC test levels. chNcoParamToArray copies these six objects into dcTestDatas,
        /// and chNcoParameterBinding binds slot i to page i of DC_OFFSET, so the values shown here
        /// are decibels computed from the register code.
        /// </summary>
        readonly VirtualParameter<int> SetupChannel0DC = new VirtualParameter<int>("SetupChannel0DC", "SetupChannel0DC", 0, Widgets.Numeric);
        readonly VirtualParameter<int> SetupChannel1DC = new VirtualParameter<int>("SetupChannel1DC", "SetupChannel1DC", 0, Widgets.Numeric);
        readonly VirtualParameter<int> SetupChannel2DC = new VirtualParameter<int>("SetupChannel2DC", "SetupChannel2DC", 0, Widgets.Numeric);
        readonly VirtualParameter<int> SetupChannel3DC = new VirtualParameter<int>("SetupChannel3DC", "SetupChannel3DC", 0, Widgets.Numeric);
        readonly VirtualParameter<int> SetupChannel4DC = new VirtualParameter<int>("SetupChannel4DC", "SetupChannel4DC", 0, Widgets.Numeric);
        readonly VirtualParameter<int> SetupChannel5DC = new VirtualParameter<int>("SetupChannel5DC", "SetupChannel5DC", 0, Widgets.Numeric);
        /// <summary>
        /// Dropdown storing 0 for the single-link entry and 1 for the dual-link entry.
        /// </summary>
        readonly VirtualParameter<int> SetupLinkMode = new VirtualParameter<int>("SetupLinkMode", "SetupLinkMode", 0, new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("Single Link", 0), new EnumerationElement<int>("Dual Link", 1) }), Widgets.Dropdown);
        /// <summary>
        /// Accepts the values 0 through 29 (Enumerable.Range(0, 30)), listed by number without
        /// labels; the two interpolation selectors below use the same range.
        /// </summary>
        readonly VirtualParameter<int> SetupJESDmode = new VirtualParameter<int>("SetupJESDmode", "SetupJESDmode", 0, new VirtualEnumerationValidator<int>((Enumerable.Range(0,30).ToArray()).AsEnumerable()), Widgets.Dropdown);
        readonly VirtualParameter<int> SetupChannelInterp = new VirtualParameter<int>("SetupChannelInterp", "SetupChannelInterp", 0, new VirtualEnumerationValidator<int>((Enumerable.Range(0, 30).ToArray()).AsEnumerable()), Widgets.Dropdown);
        readonly VirtualParameter<int> SetupDatapathInterp = new VirtualParameter<int>("SetupDatapathInterp", "SetupDatapathInterp", 0, new VirtualEnumerationValidator<int>((Enumerable.Range(0, 30).ToArray()).AsEnumerable()), Widgets.Dropdown);
        /// <summary>
        /// The stored values run 0 to 4, so the default of 1 selects the "÷2" entry, not "÷1", and
        /// 4 is the power-down entry.
        /// </summary>
        readonly VirtualParameter<int> SetupADCOutDiv = new VirtualParameter<int>("SetupADCOutDiv", "SetupADCOutDiv", 1, new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("÷1", 0), new EnumerationElement<int>("÷2", 1), new EnumerationElement<int>("÷3", 2), new EnumerationElement<int>("÷4", 3), new EnumerationElement<int>("Power Down", 4) }), Widgets.Dropdown);
        readonly VirtualParameter<int> SetupSubclass = new VirtualParameter<int>("SetupSubclass", "SetupSubclass", 0, new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("0", 0), new EnumerationElement<int>("1", 1) }), Widgets.Dropdown);
        readonly VirtualParameter<bool> SetupEnableSync = new VirtualParameter<bool>("SetupEnableSync", "SetupEnableSync", true, Widgets.Checkbox);
        /// <summary>
        /// Default 3 selects the "One-Shot then Monitor" entry; SetupSysrefMode2 below uses the
        /// same list and default.
        /// </summary>
        readonly VirtualParameter<int> SetupSysrefMode1 = new VirtualParameter<int>("SetupSysrefMode1", "SetupSysrefMode1", 3, new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("One-Shot", 0), new EnumerationElement<int>("Continous", 1), new EnumerationElement<int>("Monitor", 2), new EnumerationElement<int>("One-Shot then Monitor", 3) }), Widgets.Dropdown);
        readonly VirtualParameter<int> SetupSysrefMode2 = new VirtualParameter<int>("SetupSysrefMode2", "SetupSysrefMode2", 3, new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("One-Shot", 0), new EnumerationElement<int>("Continous", 1), new EnumerationElement<int>("Monitor", 2), new EnumerationElement<int>("One-Shot then Monitor", 3) }), Widgets.Dropdown);
        readonly VirtualParameter<decimal> SetupSysrefWindow = new VirtualParameter<decimal>("SetupSysrefWindow", "SetupSysrefWindow", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupSysrefCount = new VirtualParameter<decimal>("SetupSysrefCount", "SetupSysrefCount", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupSysrefAverage = new VirtualParameter<decimal>("SetupSysrefAverage", "SetupSysrefAverage", 0, Widgets.Numeric);
        /// <summary>
        /// Per-channel frequency entries. chNcoParamToArray collects them into channelNCOFreqs, and
        /// the accessors below hand them out as double.
        /// </summary>
        readonly VirtualParameter<decimal> SetupChannel0 = new VirtualParameter<decimal>("SetupChannel0", "SetupChannel0", 0, Widgets.Text);
        readonly VirtualParameter<decimal> SetupChannel1 = new VirtualParameter<decimal>("SetupChannel1", "SetupChannel1", 0, Widgets.Text);
        readonly VirtualParameter<decimal> SetupChannel2 = new VirtualParameter<decimal>("SetupChannel2", "SetupChannel2", 0, Widgets.Text);
        readonly VirtualParameter<decimal> SetupChannel3 = new VirtualParameter<decimal>("SetupChannel3", "SetupChannel3", 0, Widgets.Text);
        readonly VirtualParameter<decimal> SetupChannel4 = new VirtualParameter<decimal>("SetupChannel4", "SetupChannel4", 0, Widgets.Text);
        readonly VirtualParameter<decimal> SetupChannel5 = new VirtualParameter<decimal>("SetupChannel5", "SetupChannel5", 0, Widgets.Text);
        /// <summary>
        /// Both final NCO entries default to 1000000000, and mainNcoParamToArray collects them into
        /// mainNCOFreqs.
        /// </summary>
        readonly VirtualParameter<decimal> SetupFinalNCO0 = new VirtualParameter<decimal>("SetupFinalNCO0", "SetupFinalNCO0", 1000000000, Widgets.Text);
        readonly VirtualParameter<decimal> SetupFinalNCO1 = new VirtualParameter<decimal>("SetupFinalNCO1", "SetupFinalNCO1", 1000000000, Widgets.Text);
        /// <summary>
        /// Per-channel gain entries collected into channelDigGains by chGainParamToArray. These are
        /// separate objects from the ChannelGain_n parameters in setupChannelGain, which are the
        /// ones bound to the CHNL_GAIN register.
        /// </summary>
        readonly VirtualParameter<decimal> SetupChannel0Gain = new VirtualParameter<decimal>("SetupChannel0Gain", "SetupChannel0Gain", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupChannel1Gain = new VirtualParameter<decimal>("SetupChannel1Gain", "SetupChannel1Gain", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupChannel2Gain = new VirtualParameter<decimal>("SetupChannel2Gain", "SetupChannel2Gain", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupChannel3Gain = new VirtualParameter<decimal>("SetupChannel3Gain", "SetupChannel3Gain", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupChannel4Gain = new VirtualParameter<decimal>("SetupChannel4Gain", "SetupChannel4Gain", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupChannel5Gain = new VirtualParameter<decimal>("SetupChannel5Gain", "SetupChannel5Gain", 0, Widgets.Numeric);

        /// <summary>
        /// The power-amplifier protection and ramp settings from here on are added as plain
        /// internal parameters in CreateSetupWizardParameters, without any converter.
        /// </summary>
        readonly VirtualParameter<bool> SetupEnablePAProtection = new VirtualParameter<bool>("SetupEnablePAProtection", "SetupEnablePAProtection", false, Widgets.Checkbox);
        readonly VirtualParameter<int> SetupProtectionMode = new VirtualParameter<int>("SetupProtectionMode", "SetupProtectionMode", 0, new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("Bypass Mode", 0), new EnumerationElement<int>("Normal Mode", 1) }), Widgets.Dropdown);
        readonly VirtualParameter<bool> SetupLongEnablePAProtection = new VirtualParameter<bool>("SetupLongEnablePAProtection", "SetupLongEnablePAProtection", false, Widgets.Checkbox);
        readonly VirtualParameter<decimal> SetupLongThreshold = new VirtualParameter<decimal>("SetupLongThreshold", "SetupLongThreshold", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupLongWindowSize = new VirtualParameter<decimal>("SetupLongWindowSize", "SetupLongWindowSize", 0, Widgets.Numeric);
        readonly VirtualParameter<bool> SetupShortEnablePAProtection = new VirtualParameter<bool>("SetupShortEnablePAProtection", "SetupShortEnablePAProtection", false, Widgets.Checkbox);
        readonly VirtualParameter<decimal> SetupShortThreshold = new VirtualParameter<decimal>("SetupShortThreshold", "SetupShortThreshold", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupShortWindowSize = new VirtualParameter<decimal>("SetupShortWindowSize", "SetupShortWindowSize", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupPARise = new VirtualParameter<decimal>("SetupPARise", "SetupPARise", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupPAFall = new VirtualParameter<decimal>("SetupPAFall", "SetupPAFall", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupDigitalRise = new VirtualParameter<decimal>("SetupDigitalRise", "SetupDigitalRise", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupDigitalFall = new VirtualParameter<decimal>("SetupDigitalFall", "SetupDigitalFall", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupDACRise = new VirtualParameter<decimal>("SetupDACRise", "SetupDACRise", 0, Widgets.Numeric);
        readonly VirtualParameter<decimal> SetupDACFall = new VirtualParameter<decimal>("SetupDACFall", "SetupDACFall", 0, Widgets.Numeric);      

        /// <summary>
        /// Grid of hop frequencies indexed [page, slot − 1], with ids of the form
        /// DAC_{page}_FTW_{slot − 1}. For example, DAC_1_FTW_30 is bound to page 1 of
        /// DDSM_Hopf_FTW31. These instance initializers can call the static factory delegates
        /// declared at the end of the class because static field initialization finishes before an
        /// instance field initializer first touches them.
        /// </summary>
        readonly VirtualParameter<decimal>[,] setupFTWFFH = pagedGroupParamsDEC(2, FFH_FTW_COUNT, "DAC", "FTW");
        /// <summary>
        /// Six per-channel NCO frequencies, ChannelNCOFreqency_0 to _5, bound to the six pages of
        /// DDSC_FTW. They are int, so the read conversion drops any fraction.
        /// </summary>
        readonly VirtualParameter<int>[] setupChannelNCOFreq = pagedParamINT(0x06, "ChannelNCOFreqency");
        /// <summary>
        /// MainNCOFrequency_0 and _1, bound to the two pages of DDSM_FTW through a 2^48 fraction of
        /// the DAC clock.
        /// </summary>
        readonly VirtualParameter<decimal>[] setupMainNCOFreq = pagedParamDEC(0x02, "MainNCOFrequency");
        /// <summary>
        /// ChannelGain_0 to _5, shown in decibels and bound to the six pages of CHNL_GAIN.
        /// </summary>
        readonly VirtualParameter<decimal>[] setupChannelGain = pagedParamDEC(0x06, "ChannelGain");
        /// <summary>
        /// MainFullScaleCurrent_0 and _1, bound to the two pages of fsc_ctrl. Both pages share the
        /// one range validator created here, spanning 15.626 to 25.977 in steps of 0.01.
        /// </summary>
        readonly VirtualParameter<decimal>[] setupFullScaleCurrent = pagedParamDECwRngValid(0x02, "MainFullScaleCurrent", new VirtualRangeValidator<decimal>(15.626m, 25.977m, 0.01m));
        /// <summary>
        /// MainDCTestData_0 and _1 are added in mainNcoParameterBinding and read back through the
        /// mainDCTestData0 and mainDCTestData1 accessors.
        /// </summary>
        readonly VirtualParameter<decimal>[] setupMainDCTestData = pagedParamDEC(0x02, "MainDCTestData");

        /// <summary>
        /// Index-addressable views of the named Setup fields, filled by the ParamToArray helpers.
        /// They hold the same objects, so binding dcTestDatas[i] binds SetupChannel{i}DC itself.
        /// Until the helper runs, every slot is null.
        /// </summary>
        readonly VirtualParameter<int>[] dcTestDatas = new VirtualParameter<int>[6];
        readonly VirtualParameter<decimal>[] channelNCOFreqs = new VirtualParameter<decimal>[6];
        readonly VirtualParameter<decimal>[] channelDigGains = new VirtualParameter<decimal>[6];
        readonly VirtualParameter<decimal>[] mainNCOFreqs = new VirtualParameter<decimal>[2];

        /// <summary>
        /// Read-only flags derived from the channel and main interpolation mode registers in
        /// byPassModeParameterBinding.
        /// </summary>
        VirtualParameter<bool> chByPassModeEnable = new VirtualParameter<bool>("ChannelByPassModeEnable", "ChannelByPassModeEnable", false);
        VirtualParameter<bool> dpByPassModeEnable = new VirtualParameter<bool>("MainByPassModeEnable", "MainByPassModeEnable", false);
        /// <summary>
        /// Dropdown storing 0 for off, 1 for channel and 2 for main; it is read through
        /// dcTestModeOption.
        /// </summary>
        VirtualParameter<int> setupDCTestModeOption = new VirtualParameter<int>("DCTestModeOptions", "DCTestModeOptions", 0, new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("Off", 0), new EnumerationElement<int>("Channel", 1), new EnumerationElement<int>("Main", 2) }), Widgets.Dropdown);
        /// <summary>
        /// Stored values 0 to 5 match the six rows of ncoModeComb, and ncoModeParameterBinding uses
        /// the value directly as the row index.
        /// </summary>
        VirtualParameter<int> ncoMode = new VirtualParameter<int>("NCOModeOptions", "NCOModeOptions", 0, new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("DAC0 = NCO0_OUT_I; DAC1 = NCO1_OUT_I", 0), new EnumerationElement<int>("DAC0 = (NCO0_IN_I + NCO1_IN_I) / 2; DAC1 = (NCO0_IN_Q + NCO1_IN_Q) / 2", 1), new EnumerationElement<int>("DAC0 = NCO0_IN_I; DAC1 = NCO0_IN_Q", 2), new EnumerationElement<int>("DAC0 = (NCO_OUT_I + NCO1_OUT_I) / 2; DAC1 = (NCO_OUT_Q + NCO1_OUT_Q) / 2", 3), new EnumerationElement<int>("DAC0 = NCO0_OUT_I; DAC1 = NCO0_OUT_Q", 4), new EnumerationElement<int>("DAC0 = (NCO0_OUT_I + NCO1_OUT_I) / 2; DAC1 = 0", 5) }), Widgets.Dropdown);
        /// <summary>
        /// Rows are indexed by the ncoMode value. Column 0 goes to both pages of DDSM_MODE, column
        /// 1 (nonzero means true) to both pages of EN_CMPLX_MODULATION, and column 2 to
        /// XENON_TOP_DEBUG. For example, mode 4 writes DDSM_MODE 3, complex modulation true and
        /// XENON_TOP_DEBUG 1. It is the only row with a nonzero last column.
        /// </summary>
        readonly byte[,] ncoModeComb = new byte[,]{
            {0,0,0},
            {1,0,0},
            {2,0,0},
            {3,1,0},
            {3,1,1},
            {3,0,0}
        };
        /// <summary>
        /// Links On/Links Off toggle, default on. When the link_en register exists, a register
        /// value of 3 reads as true and any other value as false. Writing true stores 3, and
        /// writing false stores 0.
        /// </summary>
        VirtualParameter<bool> linkStatus = new VirtualParameter<bool>("LinkStatus", "LinkStatus", true,new VirtualEnumerationValidator<bool>(new[] { new EnumerationElement<bool>("Links On",true), new EnumerationElement<bool>("Links Off", false) }), Widgets.ToggleButton);
        /// <summary>
        /// Last recorded DDSM_NCO_EN value for DAC pages 0 and 1, starting at 1 for both. The NCO
        /// mode converter writes each page from here before changing modes and refreshes the entry
        /// from the device afterwards. Page 1 in mode 4 is the exception: its entry is kept, so
        /// leaving mode 4 restores page 1's earlier value.
        /// </summary>
        int[] preNcoStat = {0x01,0x01};
        /// <summary>
        /// Returns the array itself, so changing an element from outside changes what the next mode
        /// change restores. A replacement array needs at least two elements, because pages 0 and 1
        /// are indexed directly.
        /// </summary>
        public int[] PreNcoStat
        {
            get { return preNcoStat; }
            set { preNcoStat = value; }
        }

        readonly VirtualParameter<bool> disableReadAllParameter = new VirtualParameter<bool>("DisableReadAll", "DisableReadAll", false, Widgets.Checkbox);

        #endregion
        #region --- Parameters Accessors ---
        /// <summary>
        /// Each accessor reads the parameter's Data afresh on every call. The ones that cast
        /// decimal to double convert at that moment and take double's rounding.
        /// </summary>
        public double setupdacclk => (double)SetupDACCLK.Data;
        public decimal setupmaxdatarate => SetupMaxDataRate.Data;
        public decimal setuplanerate => SetupLaneRate.Data;
        public decimal setupinputdatarate => SetupInputDataRate.Data;
        public bool enablePll => SetupEnablePll.Data;
        public decimal setuprealrefclk => SetupRealRefClk.Data;
        public int divisor_m => SetupDivisor_M.Data;
        public int divisor_n => SetupDivisor_N.Data;
        public int setupxenonmode => SetupXenonMode.Data;
        public int m_name => M_NAME.Data;
        public int l_name => L_NAME.Data;
        public int s_name => S_NAME.Data;
        public int f_name => F_NAME.Data;
        public int k_name => K_NAME.Data;
        public int n_name => N_NAME.Data;
        public int np_name => NP_NAME.Data;
        public bool setupdctestmodeen => SetupDCTestModeEn.Data;
        public int setupchannel0dc => SetupChannel0DC.Data;
        public int setupchannel1dc => SetupChannel1DC.Data;
        public int setupchannel2dc => SetupChannel2DC.Data;
        public int setupchannel3dc => SetupChannel3DC.Data;
        public int setupchannel4dc => SetupChannel4DC.Data;
        public int setupchannel5dc => SetupChannel5DC.Data;
        public int setuplinkmode => SetupLinkMode.Data;
        public int setupjesdmode => SetupJESDmode.Data;
        public int setupchannelinterp => SetupChannelInterp.Data;
        public int setupdatapathinterp => SetupDatapathInterp.Data;
        public int setupadcoutdiv => SetupADCOutDiv.Data;
        public int setupsubclass => SetupSubclass.Data;
        public bool setupenablesync => SetupEnableSync.Data;
        public int setupsysrefmode1 => SetupSysrefMode1.Data;
        public int setupsysrefmode2 => SetupSysrefMode2.Data;
        public decimal setupsysrefwindow => SetupSysrefWindow.Data;
        public decimal setupsysrefcount => SetupSysrefCount.Data;
        public decimal setupsysrefaverage => SetupSysrefAverage.Data;
        public double setupchannel0 => (double)SetupChannel0.Data;
        public double setupchannel1 => (double)SetupChannel1.Data;
        public double setupchannel2 => (double)SetupChannel2.Data;
        public double setupchannel3 => (double)SetupChannel3.Data;
        public double setupchannel4 => (double)SetupChannel4.Data;
        public double setupchannel5 => (double)SetupChannel5.Data;
        public double setupfinalnco0 => (double)SetupFinalNCO0.Data;
        public double setupfinalnco1 => (double)SetupFinalNCO1.Data;
        public double setupchannel0gain => (double)SetupChannel0Gain.Data;
        public double setupchannel1gain => (double)SetupChannel1Gain.Data;
        public double setupchannel2gain => (double)SetupChannel2Gain.Data;
        public double setupchannel3gain => (double)SetupChannel3Gain.Data;
        public double setupchannel4gain => (double)SetupChannel4Gain.Data;
        public double setupchannel5gain => (double)SetupChannel5Gain.Data;
        public bool setupenablepaprotection => SetupEnablePAProtection.Data;
        public decimal setupprotectionmode => SetupProtectionMode.Data;
        public bool setuplongenablepaprotection => SetupLongEnablePAProtection.Data;
        public decimal setuplongthreshold => SetupLongThreshold.Data;
        public decimal setuplongwindowsize => SetupLongWindowSize.Data;
        public bool setupshortenablepaprotection => SetupShortEnablePAProtection.Data;
        public decimal setupshortthreshold => SetupShortThreshold.Data;
        public decimal setupshortwindowsize => SetupShortWindowSize.Data;
        public decimal setupparise => SetupPARise.Data;
        public decimal setuppafall => SetupPAFall.Data;
        public decimal setupdigitalrise => SetupDigitalRise.Data;
        public decimal setupdigitalfall => SetupDigitalFall.Data;
        public decimal setupdacrise => SetupDACRise.Data;
        public decimal setupdacfall => SetupDACFall.Data;
        public int dcTestModeOption => setupDCTestModeOption.Data;
        public decimal mainDCTestData0 => setupMainDCTestData[0].Data;
        public decimal mainDCTestData1 => setupMainDCTestData[1].Data;
        public bool disableReadAll => disableReadAllParameter.Data;
        #endregion

        #region --- Overrides ---

        /// <summary>
        /// Initializes the parameters.
        /// </summary>
        protected override void InitializeParameters()
        {
            // The steps below depend on their order. CreateSetupWizardParameters adds SetupDACCLK,
            // which the NCO converters later fetch by id, and it adds the SetupChannel{n}DC
            // parameters, which chNcoParameterBinding binds without adding. Each binding method
            // fills its own arrays before it uses them.
            base.InitializeParameters();

            CreateChipFrequencyParameters();
            CreateSetupWizardParameters();
            fullScaleCurrentBinding();
            chNcoParameterBinding();
            chGainParameterBinding();
            mainNcoParameterBinding();
            fFHNCOParameterBinding();
            byPassModeParameterBinding();
            ncoModeParameterBinding();
            // Called once, after the last binding above has been created, so the refresh covers
            // every binding this method made.
            InternalParameterBindings.RefreshBindings();
        }

        //CreateChipFrequencyParameters adds the frequency and link status virtual parameters and binds them to the related registers.
        private void CreateChipFrequencyParameters()
        {
            // The frequency parameters are added before any binding that names them as source or
            // target.
            InternalParameters.Add(fDacParameter);
            InternalParameters.Add(fClkParameter);
            InternalParameters.Add(fVcoParameter);
            InternalParameters.Add(fPfdParameter);
            InternalParameters.Add(linkStatus);
            IDeviceParameter linkEnParameter;
            // The link binding is made only when the link_en register exists; otherwise linkStatus
            // stays a plain toggle.
            if (Parameters.TryGetParameter("link_en", out linkEnParameter))
            {
                InternalParameterBindings.CreateBinding(linkStatus, linkEnParameter, new ActionConverter(
                    (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                    {
                        // Only the exact value 3 counts as linked, so a register value of 1 or 2
                        // shows as Links Off.
                        if ((byte)linkEnParameter.Data == 3)
                            consumer.SetFirst<Boolean>(true);
                        else
                            consumer.SetFirst<Boolean>(false);
                    },
                    (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                    {
                        if (provider.GetFirst<Boolean>())
                            consumer.SetFirst<byte>(0x03);
                        else
                            consumer.SetFirst<byte>(0x00);
                    }
                ));
            }

            // The Fs fractions are created inline and bound to FDAC unconditionally. Only a
            // forward converter is given, so they follow FDAC, and no conversion back to FDAC is
            // defined.
            IDeviceParameter fsPerIpParameter = InternalParameters.Add(new VirtualParameter<decimal>("Fs/2", "Fs/2", 0));
            IDeviceParameter f5Parameter = InternalParameters.Add(new VirtualParameter<decimal>("Fs/4", "Fs/4", 0));
            IDeviceParameter fFParameter = InternalParameters.Add(new VirtualParameter<decimal>("Fs/8", "Fs/8", 0));
            InternalParameterBindings.CreateBinding(fsPerIpParameter, fDacParameter, new ActionConverter(
                (IDeviceParameterDataProvider source, IDeviceParameterDataConsumer target) =>
                {
                    // Decimal division keeps fractions, so an FDAC of 2001 gives 1000.5.
                    target.SetFirst<decimal>(source.GetFirst<decimal>() / 2);
                }
            ));
            InternalParameterBindings.CreateBinding(f5Parameter, fDacParameter, new ActionConverter(
                (IDeviceParameterDataProvider source, IDeviceParameterDataConsumer target) =>
                {
                    target.SetFirst<decimal>(source.GetFirst<decimal>() / 4);
                }
            ));
            InternalParameterBindings.CreateBinding(fFParameter, fDacParameter, new ActionConverter(
                (IDeviceParameterDataProvider source, IDeviceParameterDataConsumer target) =>
                {
                    target.SetFirst<decimal>(source.GetFirst<decimal>() / 8);
                }
            ));
            IDeviceParameter LODivMode, freq_int1, ref_divrate, enable_synth;
            // FVco, FPfd and FClk get bindings only when all four registers exist; if any one is
            // missing, all three keep their default of 0.
            if (Parameters.TryGetParameter("lo_div_mode", out LODivMode)
                && Parameters.TryGetParameter("freq_int1", out freq_int1)
                && Parameters.TryGetParameter("ref_divrate", out ref_divrate)
                && Parameters.TryGetParameter("enable_synth", out enable_synth)
            )
            {
                InternalParameterBindings.CreateBinding(
                    fVcoParameter,
                    new IDeviceParameter[] { fDacParameter, LODivMode },
                    new ActionConverter(
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            decimal data;
                            // Sources are read by type: the decimal is FDAC and the int is
                            // lo_div_mode.
                            decimal fDac = provider.GetFirst<decimal>();
                            int divMode = provider.GetFirst<int>();
                            // lo_div_mode 1 multiplies by 4 and 2 by 8, and any other value,
                            // including 0 or 3, multiplies by 16. For example, FDAC 2000 with mode
                            // 2 gives FVco 16000.
                            if (divMode == 1)
                            {
                                data = fDac * 4;
                            }
                            else if (divMode == 2)
                            {
                                data = fDac * 8;
                            }
                            else
                            {
                                data = fDac * 16;
                            }
                            consumer.SetFirst<decimal>(data);
                        }
                    ));
                InternalParameterBindings.CreateBinding(
                    fPfdParameter,
                    new IDeviceParameter[] { fDacParameter, freq_int1 },
                    new ActionConverter(
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            decimal data;
                            decimal fDac = provider.GetFirst<decimal>();
                            byte freq_int = provider.GetFirst<byte>();
                            // A freq_int1 of 0 would divide by zero, so FPfd falls back to FDAC
                            // itself. Otherwise FDAC 2000 with freq_int1 10 gives 2000 / 20 = 100.
                            if (freq_int > 0)
                            {
                                data = fDac / (2 * (decimal)freq_int);
                            }
                            else
                            {
                                data = fDac;
                            }
                            consumer.SetFirst<decimal>(data);
                        }
                    ));

                InternalParameterBindings.CreateBinding(
                    fClkParameter,
                    new IDeviceParameter[] { fDacParameter, fPfdParameter, enable_synth, ref_divrate },
                    new ActionConverter(
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            decimal data;
                            // The bool source is enable_synth. When it is false, FClk simply
                            // equals FDAC.
                            if (provider.GetFirst<Boolean>())
                            {
                                // FDAC and FPfd are both decimal sources, so each is fetched by
                                // its UniqueId rather than by type. FClk therefore depends on the
                                // FPfd binding created just above.
                                decimal fPfd = provider.GetData<decimal>(fPfdParameter.UniqueId);
                                decimal ref_div = provider.GetFirst<int>();
                                // ref_divrate values of 6 and above are lowered by 2 before
                                // serving as a power of two: 3 gives 2^3 = 8, 6 gives 2^4 = 16,
                                // and 7 gives 2^5 = 32. FPfd 100 with ref_divrate 3 gives FClk
                                // 800.
                                ref_div = ref_div >= 6 ? ref_div - 2 : ref_div;
                                ref_div = (decimal)Math.Pow(2, (double)ref_div);

                                data = fPfd * ref_div;
                            }
                            else
                            {
                                data = provider.GetData<decimal>(fDacParameter.UniqueId);
                            }
                            consumer.SetFirst<decimal>(data);
                        }
                    ));
            }
        }
        //CreateSetupWizardParameters adds the setup wizard parameters to this chip plugin.
        private void CreateSetupWizardParameters()
        {
            // Registers every setup field as an internal parameter. The six SetupChannel{n}DC
            // entries are added only here, and the later DC offset bindings assume they are
            // already present.
            InternalParameters.Add(SetupDACCLK);
            InternalParameters.Add(SetupInputDataRate);
            InternalParameters.Add(SetupMaxDataRate);
            InternalParameters.Add(SetupLaneRate);
            InternalParameters.Add(SetupEnablePll);
            InternalParameters.Add(SetupRealRefClk);
            InternalParameters.Add(SetupDivisor_M);
            InternalParameters.Add(SetupDivisor_N);
            InternalParameters.Add(SetupXenonMode);
            InternalParameters.Add(M_NAME);
            InternalParameters.Add(L_NAME);
            InternalParameters.Add(S_NAME);
            InternalParameters.Add(F_NAME);
            InternalParameters.Add(K_NAME);
            InternalParameters.Add(N_NAME);
            InternalParameters.Add(NP_NAME);
            InternalParameters.Add(SetupDCTestModeEn);
            InternalParameters.Add(SetupChannel0DC);
            InternalParameters.Add(SetupChannel1DC);
            InternalParameters.Add(SetupChannel2DC);
            InternalParameters.Add(SetupChannel3DC);
            InternalParameters.Add(SetupChannel4DC);
            InternalParameters.Add(SetupChannel5DC);
            InternalParameters.Add(SetupLinkMode);
            InternalParameters.Add(SetupJESDmode);
            InternalParameters.Add(SetupChannelInterp);
            InternalParameters.Add(SetupDatapathInterp);
            InternalParameters.Add(SetupADCOutDiv);
            InternalParameters.Add(SetupSubclass);
            InternalParameters.Add(SetupEnableSync);
            InternalParameters.Add(SetupSysrefMode1);
            InternalParameters.Add(SetupSysrefMode2);
            InternalParameters.Add(SetupSysrefWindow);
            InternalParameters.Add(SetupSysrefCount);
            InternalParameters.Add(SetupSysrefAverage);
            InternalParameters.Add(SetupChannel0);
            InternalParameters.Add(SetupChannel1);
            InternalParameters.Add(SetupChannel2);
            InternalParameters.Add(SetupChannel3);
            InternalParameters.Add(SetupChannel4);
            InternalParameters.Add(SetupChannel5);
            InternalParameters.Add(SetupFinalNCO0);
            InternalParameters.Add(SetupFinalNCO1);
            InternalParameters.Add(SetupChannel0Gain);
            InternalParameters.Add(SetupChannel1Gain);
            InternalParameters.Add(SetupChannel2Gain);
            InternalParameters.Add(SetupChannel3Gain);
            InternalParameters.Add(SetupChannel4Gain);
            InternalParameters.Add(SetupChannel5Gain);
            InternalParameters.Add(SetupEnablePAProtection);
            InternalParameters.Add(SetupProtectionMode);
            InternalParameters.Add(SetupLongEnablePAProtection);
            InternalParameters.Add(SetupLongThreshold);
            InternalParameters.Add(SetupLongWindowSize);
            InternalParameters.Add(SetupShortEnablePAProtection);
            InternalParameters.Add(SetupShortThreshold);
            InternalParameters.Add(SetupShortWindowSize);
            InternalParameters.Add(SetupPARise);
            InternalParameters.Add(SetupPAFall);
            InternalParameters.Add(SetupDigitalRise);
            InternalParameters.Add(SetupDigitalFall);
            InternalParameters.Add(SetupDACRise);
            InternalParameters.Add(SetupDACFall);
            InternalParameters.Add(setupDCTestModeOption);
            InternalParameters.Add(disableReadAllParameter);
        }

        #endregion

        #region FAST_FFT
        /// <summary>
        /// ParamToArray
        /// </summary>
        private void chNcoParamToArray()
        {
            // Must run before the DC offset loop in chNcoParameterBinding, which passes
            // dcTestDatas[i] as a binding target and would otherwise pass null.
            dcTestDatas[0] = SetupChannel0DC;
            dcTestDatas[1] = SetupChannel1DC;
            dcTestDatas[2] = SetupChannel2DC;
            dcTestDatas[3] = SetupChannel3DC;
            dcTestDatas[4] = SetupChannel4DC;
            dcTestDatas[5] = SetupChannel5DC;

            channelNCOFreqs[0] = SetupChannel0;
            channelNCOFreqs[1] = SetupChannel1;
            channelNCOFreqs[2] = SetupChannel2;
            channelNCOFreqs[3] = SetupChannel3;
            channelNCOFreqs[4] = SetupChannel4;
            channelNCOFreqs[5] = SetupChannel5;
        }

        private void chGainParamToArray()
        {
            // Fills channelDigGains with the six SetupChannel{n}Gain objects in channel order.
            channelDigGains[0] = SetupChannel0Gain;
            channelDigGains[1] = SetupChannel1Gain;
            channelDigGains[2] = SetupChannel2Gain;
            channelDigGains[3] = SetupChannel3Gain;
            channelDigGains[4] = SetupChannel4Gain;
            channelDigGains[5] = SetupChannel5Gain;
        }

        private void mainNcoParamToArray()
        {
            // Fills mainNCOFreqs with the two final NCO entries, slot 0 for page 0 and slot 1 for
            // page 1.
            mainNCOFreqs[0] = SetupFinalNCO0;
            mainNCOFreqs[1] = SetupFinalNCO1;
        }

        /// <summary>
        /// channelGainBinding
        /// </summary>
        private void chGainParameterBinding()
        {
            chGainParamToArray();
            // CHNL_GAIN is found by exact UniqueId and cast to a paged parameter, so Wrappers[i]
            // addresses page i; the loop assumes at least six pages.
            var ddsm_ac_m = (IPagedDeviceParameter)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "CHNL_GAIN");
            for (int i = 0; i < 6; ++i)
            {
                InternalParameters.Add(setupChannelGain[i]);
                InternalParameterBindings.CreateBinding(
                    setupChannelGain[i],
                    ddsm_ac_m.Wrappers[i],
                    new ActionConverter(
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            // A code of 2048 is 0 dB. For example, 4096 gives +6.02 dB and 1024
                            // gives −6.02 dB.
                            double gainCode = provider.GetFirst<double>();
                            // A code of 0 has no logarithm, so it is shown as 0.4999, which
                            // rounds back to 0 when written.
                            if (gainCode < 1.0)
                            {
                                gainCode = 0.4999;
                            }
                            // Rounded to 0.01 dB. A code of 0, treated as 0.4999, reads as 20 ×
                            // log10(0.4999 / 2048) ≈ −72.25 dB.
                            double gainDbValue = Math.Log10(gainCode / 2048) * 20.0;
                            gainDbValue = Math.Round(gainDbValue, 2);
                            consumer.SetFirst<double>(gainDbValue);
                        },
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            double gainDbValue = provider.GetFirst<double>();
                            // Inverse of the read formula, rounded half away from zero. −3 dB
                            // gives 2048 × 0.70795 ≈ 1449.87, written as 1450, which reads back as
                            // −3.00 dB.
                            BigInteger gainValue = (BigInteger)Math.Round(2048 * Math.Pow(10.0, gainDbValue / 20.0), MidpointRounding.AwayFromZero);
                            consumer.SetFirst<BigInteger>(gainValue);
                        }
                    )
                );
            }
        }

        /// <summary>
        /// fullScaleCurrentBinding
        /// </summary>
        private void fullScaleCurrentBinding()
        {
            // fsc_ctrl is looked up by exact UniqueId, and its first two pages are bound one to
            // one with MainFullScaleCurrent_0 and _1.
            var ddsm_ac_m = (IPagedDeviceParameter)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "fsc_ctrl");
            for (int pageNumber = 0; pageNumber < 2; ++pageNumber)
            {
                InternalParameters.Add(setupFullScaleCurrent[pageNumber]);
                InternalParameterBindings.CreateBinding(
                    setupFullScaleCurrent[pageNumber],
                    ddsm_ac_m.Wrappers[pageNumber],
                    new ActionConverter(
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            // Each register step adds 25/1024 ≈ 0.0244 to a base of 15.625. Code 0
                            // reads 15.625, and code 180 reads 15.625 + 4.3945 ≈ 20.0195.
                            decimal fsCurrent = 15.625m + (decimal)provider.GetFirst<BigInteger>() * 25m / 256 / 4;
                            consumer.SetFirst<decimal>(fsCurrent);
                        },
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            // Writes are quantized to multiples of 4 register codes, or 25/256 ≈
                            // 0.0977 per step. For 20: (4.375 × 256 / 25) = 44.8, rounded to 45,
                            // times 4 gives 180, which reads back as ≈ 20.0195 rather than 20.
                            var fsCurrentStep = Math.Round((provider.GetFirst<decimal>() - 15.625m) * 256 / 25m, MidpointRounding.AwayFromZero) * 4;
                            consumer.SetFirst<BigInteger>((BigInteger)fsCurrentStep);
                        }
                    )
                );
            }
        }

        /// <summary>
        /// mainNcoParameterBinding
        /// </summary>
        private void mainNcoParameterBinding()
        {
            mainNcoParamToArray();
            // The accumulator registers are looked up alongside DDSM_FTW, but only DDSM_FTW takes
            // part in the bindings below.
            var ddsm_ftw = (IPagedDeviceParameter)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "DDSM_FTW");
            var ddsm_ac_m = (IPagedDeviceParameter)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "DDSM_ACC_MODULUS");
            var ddsm_ac_d = (IPagedDeviceParameter)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "DDSM_ACC_DELTA");
            for (int i = 0; i < 2; ++i)
            {
                // MainDCTestData_n is added here together with the frequency parameter for the
                // same page.
                InternalParameters.Add(setupMainNCOFreq[i]);
                InternalParameters.Add(setupMainDCTestData[i]);
                InternalParameterBindings.CreateBinding(
                    setupMainNCOFreq[i],
                    ddsm_ftw.Wrappers[i],
                    new ActionConverter(
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            // The DAC clock comes from the SetupDACCLK virtual parameter, found by
                            // its prefixed id each time the converter runs, so a new clock value
                            // is used by the next conversion.
                            decimal m_dac = (decimal)Parameters["virtual-parameter-SetupDACCLK"].GetData(DeviceDataLevel.FromDevice);
                            // The FTW is a 48-bit fraction of the DAC clock (281474976710656 =
                            // 2^48). FTW 2^47 with a 12000000000 clock reads as 6000000000.
                            decimal daqFreq = (decimal)provider.GetFirst<BigInteger>() * m_dac / 281474976710656m;
                            consumer.SetFirst<decimal>(daqFreq);
                        },
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            decimal m_dac = (decimal)Parameters["virtual-parameter-SetupDACCLK"].GetData(DeviceDataLevel.FromDevice);
                            // Uses floor rather than rounding. 1000000000 at a 12000000000 clock
                            // is 2^48 / 12 = 23456248059221.33, written as 23456248059221, which
                            // reads back slightly under 1000000000.
                            decimal setFtw = Math.Floor(provider.GetFirst<decimal>() / m_dac * 281474976710656m);
                            consumer.SetFirst<BigInteger>((BigInteger)setFtw);
                        }
                    )
                );
            }
        }

        /// <summary>
        /// fFHNCOParameterBinding
        /// </summary>
        private void fFHNCOParameterBinding()
        {
            // Both pages' hop parameters are added before the try block, so they stay present even
            // if a binding below throws.
            for (int i = 0; i < FFH_FTW_COUNT; ++i)
            {
                InternalParameters.Add(setupFTWFFH[0, i]);
                InternalParameters.Add(setupFTWFFH[1, i]);
            }
            // Any exception while creating the hop bindings ends the loops and is discarded.
            // Bindings made before it remain, and the rest are not created. One example is a
            // DDSM_Hopf_FTW id absent from the memory map, which makes the lookup return null.
            try
            {
                for (int index = 1; index <= FFH_FTW_COUNT; ++index)
                {
                    // Register ids are numbered from 1 while parameter columns are numbered from
                    // 0, hence index − 1 in the binding below.
                    IPagedDeviceParameter ddsm_ftw_i = (IPagedDeviceParameter)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == $"DDSM_Hopf_FTW{index}");
                    for (int i = 0; i < 2; ++i)
                    {
                        InternalParameterBindings.CreateBinding(
                            setupFTWFFH[i, index - 1],
                            ddsm_ftw_i.Wrappers[i],
                            new ActionConverter(
                                (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                                {
                                    decimal m_dac = (decimal)Parameters["virtual-parameter-SetupDACCLK"].GetData(DeviceDataLevel.FromDevice);
                                    // Hop FTWs are 32-bit fractions of the DAC clock (2^32 =
                                    // 4294967296).
                                    decimal refFreq = (decimal)provider.GetFirst<BigInteger>() * m_dac / 4294967296m;
                                    consumer.SetFirst<decimal>(refFreq);
                                },
                                (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                                {
                                    decimal m_dac = (decimal)Parameters["virtual-parameter-SetupDACCLK"].GetData(DeviceDataLevel.FromDevice);
                                    // Truncates, like the main NCO.
                                    var setRefFtw = Math.Floor(provider.GetFirst<decimal>() / m_dac * 4294967296m);
                                    // Example: 1500000000 at a 12000000000 clock is one eighth of
                                    // the clock, so the FTW is 2^32 / 8 = 536870912 exactly.
                                    consumer.SetFirst<BigInteger>((BigInteger)setRefFtw);
                                }
                            )
                        );
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// chNcoParameterBinding
        /// </summary>
        private void chNcoParameterBinding()
        {
            // Fills dcTestDatas before the first loop below uses it as binding targets.
            chNcoParamToArray();
            var ddsc_i = (IPagedDeviceParameter)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "DC_OFFSET");
            var ddsc_ftw = (IPagedDeviceParameter)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "DDSC_FTW");
            var ddsc_ac_m = (IPagedDeviceParameter)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "DDSC_ACC_MODULUS");
            var ddsc_ac_d = (IPagedDeviceParameter)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "DDSC_ACC_DELTA");
            // DP_INTERP_MODE is not a binding source. Its Data is read directly inside the
            // frequency converters, so its current value divides the DAC clock at each conversion.
            IDeviceParameter dpInterp = MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "DP_INTERP_MODE");
            // Binds each SetupChannel{i}DC to page i of DC_OFFSET. The parameters are not added
            // here because CreateSetupWizardParameters already added them.
            for (int i = 0; i < 6; ++i)
            {
                InternalParameterBindings.CreateBinding(

                    dcTestDatas[i],
                    ddsc_i.Wrappers[i],
                    new ActionConverter(
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            double dcOffsetValue = (double)provider.GetFirst<BigInteger>();
                            // A code of 0 has no logarithm, so it is treated as 0.4999 and reads
                            // as 20 × log10(0.4999 / 23040) ≈ −93.27.
                            if (dcOffsetValue < 1.0)
                            {
                                dcOffsetValue = 0.4999;
                            }
                            // Decibels relative to code 23040, rounded to two places half away
                            // from zero: 23040 reads 0.00 and 11520 reads −6.02.
                            decimal dcTestData = 20m * (decimal)Math.Log10(dcOffsetValue / 23040);
                            consumer.SetFirst<decimal>(decimal.Round(dcTestData, 2, MidpointRounding.AwayFromZero));
                        },
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            var dcOffsetDb = provider.GetFirst<double>();
                            // Equivalent to 23040 × 10^(dB / 20), rounded half away from zero. −6
                            // gives 23040 × 0.50119 ≈ 11547.35, written as 11547.
                            var setDC_Offset = Math.Round(Math.Pow(10, (dcOffsetDb + 20 * Math.Log10(23040)) / 20), MidpointRounding.AwayFromZero);
                            consumer.SetFirst<BigInteger>((BigInteger)setDC_Offset);
                        }
                    )
                );
            }
            for (int i = 0; i < 6; ++i)
            {
                // Each channel frequency parameter is added and bound to page i of DDSC_FTW in the
                // same pass.
                InternalParameters.Add(setupChannelNCOFreq[i]);
                InternalParameterBindings.CreateBinding(
                    setupChannelNCOFreq[i],
                    ddsc_ftw.Wrappers[i],
                    new ActionConverter(
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            var m_dac = (decimal)Parameters["virtual-parameter-SetupDACCLK"].GetData(DeviceDataLevel.FromDevice);
                            // Dividing the DAC clock by the interpolation mode value gives the
                            // channel-side rate that the FTW is a 2^48 fraction of. A 12000000000
                            // clock with mode value 4 gives 3000000000.
                            decimal sp = (Int32)dpInterp.Data;
                            // Example: FTW 2^46 is a quarter of 2^48, so with the 3000000000
                            // channel rate above it reads as 750000000.
                            decimal ftwFreq = (decimal)provider.GetFirst<BigInteger>() * m_dac / 281474976710656m / sp;
                            // The int cast drops the fraction, so 99999999.99999 reads as
                            // 99999999.
                            consumer.SetFirst<int>((int)ftwFreq);
                        },
                        (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                        {
                            decimal m_dac = (decimal)Parameters["virtual-parameter-SetupDACCLK"].GetData(DeviceDataLevel.FromDevice);
                            decimal sp = (Int32)dpInterp.Data;
                            // Floor of frequency / (clock / mode value) × 2^48. 100000000 with a
                            // 12000000000 clock and mode value 4 gives 2^48 / 30 =
                            // 9382499223688.53, written as 9382499223688, which the read side
                            // above shows as 99999999.
                            decimal setFtwValue = Math.Floor(provider.GetFirst<int>() / (m_dac / sp) * 281474976710656m);
                            consumer.SetFirst<BigInteger>((BigInteger)setFtwValue);
                        }
                    )
                );
            }
        }

        /// <summary>
        /// byPassModeParameterBinding
        /// </summary>
        private void byPassModeParameterBinding()
        {
            InternalParameters.Add(chByPassModeEnable);
            InternalParameters.Add(dpByPassModeEnable);
            // Both interpolation mode registers are found by exact UniqueId in the memory map, not
            // through Parameters.
            IDeviceParameter chDp = MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "CH_INTERP_MODE");
            IDeviceParameter dpDp = MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "DP_INTERP_MODE");
            // Read converter only. The flag is true when the channel interpolation value exceeds
            // 1, so both 0 and 1 show false.
            InternalParameterBindings.CreateBinding(
                chByPassModeEnable,
                chDp,
                new ActionConverter(
                    (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                    {
                        var chInterp = provider.GetFirst<Int32>();
                        consumer.SetFirst<Boolean>(chInterp > 1 ? true : false);
                    }
                )
            );
            // Same rule for the main datapath interpolation register: values above 1 give true.
            InternalParameterBindings.CreateBinding(
                dpByPassModeEnable,
                dpDp,
                new ActionConverter(
                    (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                    {
                        var chInterp = provider.GetFirst<Int32>();
                        consumer.SetFirst<Boolean>(chInterp > 1 ? true : false);
                    }
                )
            );
        }

        /// <summary>
        /// ncoModeParameterBinding
        /// </summary>
        private void ncoModeParameterBinding()
        {
            // ncoMode is added in every case, but it reaches the registers only when
            // XENON_TOP_DEBUG exists.
            InternalParameters.Add(ncoMode);
            IDeviceParameter ncoDebegParam;
            if(Parameters.TryGetParameter("XENON_TOP_DEBUG", out ncoDebegParam))
            {
                // Typed paged casts let the converters below write and read a chosen page directly
                // through TrySetData and GetData, outside the binding's consumer.
                var ddsm_nco_en = (IPagedDeviceParameter<int>)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "DDSM_NCO_EN");
                var ddsm_mode_en = (IPagedDeviceParameter<int>)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "DDSM_MODE");
                var cmplx_mode_en = (IPagedDeviceParameter<bool>)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "EN_CMPLX_MODULATION");
                var xenon_debug = (IDeviceParameter<int>)MemoryMap.Parameters.FirstOrDefault(p => p.UniqueId == "XENON_TOP_DEBUG");
                ValidationResult result;
                // One binding of each kind is created per page, yet each converter body writes
                // pages 0 and 1 regardless of i.
                for (int i = 0; i < 2; ++i)
                {
                    // ncoMode is the provider and the three registers are consumers, so this
                    // converter pushes the chosen mode out to the device. No conversion from the
                    // registers back to ncoMode is given.
                    InternalParameterBindings.CreateBinding(
                        new IDeviceParameter[] { ddsm_mode_en.Wrappers[i], ddsm_nco_en.Wrappers[i], xenon_debug },
                        ncoMode,
                        new ActionConverter(
                            (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                            {
                                // The mode value is used as the row of ncoModeComb; ncoMode's
                                // validator lists only 0 to 5, matching the six rows.
                                int row = provider.GetFirst<int>();
                                // XENON_TOP_DEBUG is written through the consumer by id, while the
                                // paged registers below are written directly on each page.
                                consumer.SetData("XENON_TOP_DEBUG", (int)ncoModeComb[row, 2]);
                                for (int pageNumber = 0; pageNumber < 2; ++pageNumber)
                                {
                                    ddsm_mode_en.TrySetData(pageNumber, ncoModeComb[row, 0], out result);
                                    // Each page's NCO enable is first set to its recorded
                                    // PreNcoStat value, undoing a zero left by an earlier mode 4.
                                    ddsm_nco_en.TrySetData(pageNumber, PreNcoStat[pageNumber], out result);
                                    // Starting from {1, 1}, choosing mode 4 writes 1 and then 0 to
                                    // page 1 and leaves PreNcoStat[1] at 1. A later switch to mode
                                    // 0 writes 1 back to page 1.
                                    if (row == 4 && pageNumber == 1) // Use dac1 as nco source
                                    {
                                        ddsm_nco_en.TrySetData(pageNumber, 0x00, out result);
                                    }
                                    else
                                    {
                                        // For every other page and mode, the value just written is
                                        // read back at the FromDevice level and recorded, so
                                        // PreNcoStat follows the device.
                                        int getPreStat = ddsm_nco_en.GetData(pageNumber, DeviceDataLevel.FromDevice);
                                        PreNcoStat[pageNumber] = getPreStat;
                                    }
                                }
                            }
                        )
                    );
                    // Second one-way binding from ncoMode, this time to the complex modulation
                    // flag of page i.
                    InternalParameterBindings.CreateBinding(
                        cmplx_mode_en.Wrappers[i],
                        ncoMode,
                        new ActionConverter(
                            (IDeviceParameterDataProvider provider, IDeviceParameterDataConsumer consumer) =>
                            {
                                int row = provider.GetFirst<int>();
                                for (int page = 0; page < 2; ++page)
                                {
                                    // Column 1 becomes the boolean, so only rows 3 and 4 turn
                                    // complex modulation on, on both pages.
                                    cmplx_mode_en.TrySetData(page, (ncoModeComb[row, 1] == 0 ? false : true), out result);
                                }
                            }
                        )
                    );
                }
            }
            
        }

        /// <summary>
        /// Static factory delegates called by the instance field initializers above. Each creates
        /// pageCount parameters named paramName_0 up to paramName_{pageCount − 1}, with default 0.
        /// For example, (6, "ChannelNCOFreqency") yields ChannelNCOFreqency_0 to _5.
        /// </summary>
        private static Func<int, string, VirtualParameter<int>[]> pagedParamINT = (pageCount, paramName) =>
        {
            var vParam = new VirtualParameter<int>[pageCount];
            for (int i = 0; i < pageCount; i++)
            {
                // paramName is joined into the format string itself, so a name containing braces
                // would be parsed as format items.
                var id = string.Format(paramName + "_{0}", i);
                vParam[i] = new VirtualParameter<int>(id, id, 0);
            }
            return vParam;
        };

        private static Func<int, string, VirtualParameter<decimal>[]> pagedParamDEC = (pageCount, paramName) =>
        {
            var vParam = new VirtualParameter<decimal>[pageCount];
            for (int i = 0; i < vParam.Length; i++)
            {
                var id = string.Format(paramName + "_{0}", i);
                vParam[i] = new VirtualParameter<decimal>(id, id, 0);
            }
            return vParam;
        };

        /// <summary>
        /// Like pagedParamDEC, but every page gets the same validator instance passed in.
        /// </summary>
        private static Func<int, string, VirtualRangeValidator<decimal>, VirtualParameter<decimal>[]> pagedParamDECwRngValid = (pageCount, paramName, validator) =>
        {
            var vParam = new VirtualParameter<decimal>[pageCount];
            for (int i = 0; i < vParam.Length; i++)
            {
                var id = string.Format(paramName + "_{0}", i);
                vParam[i] = new VirtualParameter<decimal>(id, id, 0m, validator);
            }
            return vParam;
        };

        /// <summary>
        /// Builds a [page, slot] grid with ids pageName_{j}_paramName_{i}. For example, ("DAC",
        /// "FTW") names page 0, slot 0 DAC_0_FTW_0.
        /// </summary>
        private static Func<int, int, string, string, VirtualParameter<decimal>[,]> pagedGroupParamsDEC = (pageCount, paramCount, pageName, paramName) =>
        {
            var vParam = new VirtualParameter<decimal>[pageCount, paramCount];
            for (int j = 0; j < pageCount; j++)
            {
                for (int i = 0; i < paramCount; ++i)
                {
                    var id = string.Format(pageName + "_{0}" + "_" + paramName + "_{1}", j, i);
                    vParam[j, i] = new VirtualParameter<decimal>(id, id, 0);
                }
            }
            return vParam;
        };
        #endregion
    }
}

/*
 * Gathers string values under named constants so callers can name a member instead of repeating a
 * literal. Each is a const, so its value is copied into every compiled use site and a changed
 * value reaches callers only once they are rebuilt. The spellings follow no single convention
 * (underscores, hyphens, camel case, capitals and a slash all occur), so each must be matched
 * exactly as written.
 */
namespace Chip.AD9694
{

	public static class Names
	{
		public const string ReloadAll = "reload_all";
		public const string ChipId = "chip-id";
		public const string SystemSetup = "system-setup";
		public const string CheckStatus = "check-status";
		public const string PairEnabled = "pair_enabled";
		public const string PairShown = "pair_shown";
		public const string ClockInput = "clock_input";
		public const string ClockDivider = "clock_divider";
		public const string PllLock = "PLL_lock";
		public const string PllLockLost = "PLL_lock_lost";
		public const string ClockDelayMode = "clock_delay_mode";
		public const string ClockDelay = "clock_delay";
		public const string ClockDetect = "clock_detect";
		public const string ClockThreshold = "clock_threshold";
		public const string ChipAppMode = "chip_app_mode";
		public const string ChipIOnly = "chip_i_only";
		public const string ChipDecRatio = "chip_dec_ratio";
		public const string Fs = "fs";
		/// <summary>
		/// Fs2, Fs4 and Fs8 append "/2", "/4" and "/8" to the Fs value "fs".
		/// </summary>
		public const string Fs2 = "fs/2";
		public const string Fs4 = "fs/4";
		public const string Fs8 = "fs/8";
		public const string Fout = "Fout";
		public const string FullBandwidth = "full-bandwidth";
		public const string ReloadWizard = "reload-wizard";
		public const string JtxL = "jtx_L";
		public const string JtxM = "jtx_M";
		public const string JtxF = "jtx_F";
		public const string JtxN = "jtx_N";
		public const string JtxNP = "jtx_NP";
		public const string JtxK = "jtx_K";
		public const string JtxS = "jtx_S";
		public const string JtxHD = "jtx_HD";
		public const string JtxSCR = "jtx_SCR";
		public const string JtxCS = "jtx_CS";
		public const string RefClock = "ref_clock";
		public const string RefClockDivider = "ref_clock_div";
		/// <summary>
		/// The three pair-specific divider keys prefix RefClockDivider's value with "AB_", "CD_"
		/// and "MA_", the same letters as the AB, CD and MA members of Pairing.
		/// </summary>
		public const string RefClockDividerAB = "AB_ref_clock_div";
		public const string RefClockDividerCD = "CD_ref_clock_div";
		public const string RefClockDividerMA = "MA_ref_clock_div";
		public const string LaneRate = "lane_rate";
		public const string LaneRateControl = "lane_rate_control";
		/// <summary>
		/// Camel case with no separator, unlike the snake-case keys around it.
		/// </summary>
		public const string JesdValid = "JesdValid";
		public const string DdcPrefix = "ddc";
		public const string DdcDetails = "show_details";
		public const string Powerdown = "powerdown";
		public const string MixerSelect = "mixer_sel";
		/// <summary>
		/// Member names and values differ here: QInput holds "q_select" and IInput holds
		/// "i_select", so a value cannot be guessed from its member name.
		/// </summary>
		public const string QInput = "q_select";
		public const string IInput = "i_select";
		public const string NcoFreq = "nco_freq";
		public const string NcoFreq_reg = "nco_freq_reg";
		public const string NcoFreq_reg_msb = "nco_freq_reg_msb";
		public const string IFMode = "if_mode";
		public const string Gain6dB = "6db_gain";
		public const string C2R = "c2r";
		public const string Decimation = "decimation";
		public const string Bandwidth = "bandwidth";
		public const string NcoReset = "nco_soft_reset";
		public const string ChipDiagnostics = "diagnostic_options_en";
		public const string TestMode1 = "test_mode1";
		public const string TestMode2 = "test_mode2";
		public const string JtxTestMode = "jtx_test_mode";
		public const string JtxTestPoint = "jtx_test_point";
		public const string InputFullScale = "input_full_scale";
		public const string BufferControl1 = "buffer_control1";
		public const string BufferControl2 = "buffer_control2";
		/// <summary>
		/// WizardSeparator is a key, while WizardSeparatorText further down holds the dashes
		/// themselves; the two are separate values.
		/// </summary>
		public const string WizardSeparator = "wizard_separator";
		/// <summary>
		/// These six keys switch to camel case, e.g. "jesdClkErr", so their spelling cannot be
		/// derived from the snake-case keys above.
		/// </summary>
		public const string JesdClockError = "jesdClkErr";
		public const string JesdRecClockError = "jesdRecClkErr";
		public const string JesdResetError = "jesdResetErr";
		public const string JesdCGSError = "jesdCgsErr";
		public const string JesdILASError = "jesdIlasErr";
		public const string FifoReadReady = "fifoReadReady";
		public const string DdcSoftReset = "ddc_soft_reset";
		/// <summary>
		/// The value "chip_soft_reset" does not echo the member name DataPathReset; refer to it
		/// through the constant.
		/// </summary>
		public const string DataPathReset = "chip_soft_reset";
		public const string LinkControl = "link_control";
		public const string NSRDecimateBy2 = "nsr_dec2_en";
		public const string NSRFilter = "nsr_dec2_hpf";
		public const string NSRBWMode = "nsr_bw_mode";
		/// <summary>
		/// NSRTW holds "nsr_tune_freq" while VDRTW below holds "vdr_freq", so the two tuning keys
		/// do not share a suffix.
		/// </summary>
		public const string NSRTW = "nsr_tune_freq";
		public const string NSREnabled = "nsr_enabled";
		public const string VDRinputMode = "vdr_complex_en";
		public const string VDRBWMode = "vdr_sel_wideband";
		public const string VDRTW = "vdr_freq";
		public const string VDREnabled = "vdr_enabled";
		/// <summary>
		/// A run of hyphens rather than a key like the other values.
		/// </summary>
		public const string WizardSeparatorText = "---------------------------------------";
		/// <summary>
		/// These four put a hyphen after "AB" or "CD" ("AB-clock_detect"), whereas the divider keys
		/// use an underscore ("AB_ref_clock_div").
		/// </summary>
		public const string ABClockDetect = "AB-clock_detect";
		public const string CDClockDetect = "CD-clock_detect";
		public const string ABPllLock = "AB-PLL_lock";
		public const string CDPllLock = "CD-PLL_lock";
	}
}

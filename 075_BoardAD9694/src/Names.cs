/*
 * Holds the text names of AD9694 board parameters and options, grouped by area: status checks,
 * clocking, chip mode and decimation, JESD transmit settings, DDC settings, test modes, and JESD,
 * FIFO and per-pair status flags. These are compile-time constants, so any code that references
 * them gets the text built in and must be rebuilt after a change. Several values also appear as
 * literal strings in the check-state sequence, which looks up chip parameters by that text.
 * Renaming a constant here does not change those lookups.
 */
namespace Board.AD9694
{
    /// <summary>
    /// Defines constants for commonly used parameters
    /// </summary>
    public static class Names
    {
        public const string ReloadAll = "reload_all";

        public const string ChipId = "chip-id";
        public const string SystemSetup = "system-setup";

        /// <summary>
        /// Same text as the literal that the check-PLL and check-state sequences pass to
        /// FindParameter&lt;bool&gt;. Setting the flag true requests PLL status reads. The
        /// check-state sequence clears it once both channel pairs report lock, or after repeated
        /// failures.
        /// </summary>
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
        /// The AB and CD prefixed variants keep settings apart for the two channel pairs. The
        /// check-state sequence writes 1 to chip register 0x9 before the reads that fill the AB
        /// flags, and writes 2 before the reads that fill the CD flags.
        /// </summary>
        public const string RefClockDividerAB = "AB_ref_clock_div";
        public const string RefClockDividerCD = "CD_ref_clock_div";
        public const string RefClockDividerMA = "MA_ref_clock_div";
        public const string LaneRate = "lane_rate";
        public const string LaneRateControl = "lane_rate_control";
        /// <summary>
        /// Written in mixed case, unlike the snake_case names around it, so any lookup must use
        /// this exact spelling.
        /// </summary>
        public const string JesdValid = "JesdValid";

        public const string DdcPrefix = "ddc";
        public const string DdcDetails = "show_details";
        public const string Powerdown = "powerdown";

        public const string MixerSelect = "mix";

        public const string QInput = "q_select";

        public const string IInput = "i_select";

        public const string NcoFreq = "nco_freq";

        public const string NcoFreq_reg = "nco_freq_reg";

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

        public const string WizardSeparator = "wizard_separator";

        /// <summary>
        /// The five JESD error names map, in order, to bits 0 to 4 of FPGA register 0x14E, as read
        /// by the check-state sequence. FifoReadReady maps to bit 3 of register 0x14A.
        /// </summary>
        public const string JesdClockError = "jesdClkErr";

        public const string JesdRecClockError = "jesdRecClkErr";

        public const string JesdResetError = "jesdResetErr";

        public const string JesdCGSError = "jesdCgsErr";

        public const string JesdILASError = "jesdIlasErr";

        public const string FifoReadReady = "fifoReadReady";

        public const string DdcSoftReset = "ddc_soft_reset";

        public const string DataPathReset = "chip_soft_reset";

        public const string LinkControl = "link_control";

        /// <summary>
        /// Display text made of dashes. Unlike the other members, it is not a parameter name.
        /// </summary>
        public const string WizardSeparatorText = "---------------------------------------";

        /// <summary>
        /// These four use a hyphen after the pair prefix, unlike the underscore in the reference
        /// clock divider names. The check-state sequence sets each PLL lock flag from bit 7 of chip
        /// register 0x577 and each clock detect flag from bit 0 of chip register 0x11B.
        /// </summary>
        public const string ABClockDetect = "AB-clock_detect";
        public const string CDClockDetect = "CD-clock_detect";
        public const string ABPllLock = "AB-PLL_lock";
        public const string CDPllLock = "CD-PLL_lock";
    }
}

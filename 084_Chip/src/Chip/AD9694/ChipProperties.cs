/*
 * Holds static limits, fixed capture settings and lists of label-and-code pairs for one chip's
 * programming model, with no instance state. The sample speed and lane rate limits can be changed
 * at run time, but the other scalar settings are read-only getters. Each list pairs a display
 * label with the code stored for that choice, and in many lists the code differs from the label's
 * number. Two delegates convert between a decimation factor and its code through one shared
 * dictionary. The error labels copy the speed and lane-rate limits once, when the class is first
 * initialized.
 */
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Numerics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Chip.AD9694
{
    /// <summary>Contains a collection of specialized data elements for use with the AD9694
    /// programming model.</summary>
    public static class ChipProperties
    {
        /// <summary>Returns the <c>BigInteger</c> value which represents the maximum number of bytes
        /// which can be transmitted in a single write or read from the current hardware configuration.</summary>
        public static BigInteger UseStreamingThreshold { get { return (BigInteger)(Math.Pow(2, 20)); } }

#pragma warning disable 1591
        //  Clocking
        public static decimal DefaultSampleSpeed { get; set; } = 500000000M;
        /// <summary>
        /// The limits are settable, so they can change at run time; the default of 500000000 lies
        /// between this minimum and the maximum below.
        /// </summary>
        public static decimal MinSampleSpeed { get; set; } = 240000000M;
        /// <summary>
        /// Changing this or the minimum after the class initializes does not update the error
        /// labels in JesdErrors_enum, which were built from the values present at that time.
        /// </summary>
        public static decimal MaxSampleSpeed { get; set; } = 600000000M;

        //  JESD
        public static decimal InitLaneRate { get { return 12000000000M; } }
        /// <summary>
        /// The lane rate starts at 12000000000 and moves in steps of 1000000, so 15000 steps reach
        /// the 15000000000 maximum.
        /// </summary>
        public static decimal IncrementLaneRate { get { return 1000000M; } }
        /// <summary>
        /// The minimum of 1687500000 is not a whole number of millions, so the error label built
        /// from it truncates to 1687.
        /// </summary>
        public static decimal MinLaneRate { get; set; } = 1687500000M;
        public static decimal MaxLaneRate { get; set; } = 15000000000M;

        //  capture
        public static int Cap_SampleCount { get { return 65536; } }
        /// <summary>
        /// The two bytes per sample match the 16-bit resolution, so a capture of 65536 samples
        /// takes 131072 bytes.
        /// </summary>
        public static int Cap_BytesPerSample { get { return 2; } }
        public static int Cap_Resolution { get { return 16; } }
        public static CaptureUpdateMode Cap_UpdateMode { get { return CaptureUpdateMode.Refresh; } }
        public static Units Cap_Units { get { return Units.Codes; } }
        public static double Cap_DisplayScale { get { return 0.1; } }

        /// <summary>
        /// Samples are decoded as two's complement, so the 16-bit codes are signed and range from
        /// -32768 to 32767.
        /// </summary>
        public static BinaryNumberFormat Cap_Encoding { get { return BinaryNumberFormat.TwosComplement; } }
        public static bool Cap_UseGlobalCaptureParameters { get { return false; } }
        public static bool Cap_AutoSequence { get { return false; } }
        public static bool Cap_Interleaved { get { return true; } }
        public static bool Cap_UseParallelCapture { get { return true; } }

        //  DDC
        public static int TotalDDCs { get { return 4; } }
        /// <summary>
        /// Computed in double and cast to decimal, 2 to the 48th is 281474976710656; both types
        /// hold it exactly, so no rounding occurs.
        /// </summary>
        public static decimal FtwScale { get { return (decimal)Math.Pow(2, 48); } }

        //  bindable enumeration lists
        //  data from conditional formatting table in spec
        #region other misc

        public static string DdcPowerdownNameMask(int ddc)
        {
            // The index goes straight into the name with no range check, so 2 gives
            // "ChipOperatingModeDDC2powerdown", and an index outside the four DDCs still gives a
            // name.
            return string.Format("ChipOperatingModeDDC{0}powerdown", ddc);
        }

        /// <summary>
        /// Only codes 0 and 3 are listed, so codes 1 and 2 have no label here.
        /// </summary>
        public static EnumerationElement<int>[] SystemSetup_enum = new[]
        {
            new EnumerationElement<int>("Combined AB/CD", 0),
            new EnumerationElement<int>("Independent AB/CD", 3)
        };

        #endregion
        #region clocking

        /// <summary>
        /// Each code is the divide ratio minus one, so divide by 4 stores 3 and divide by 8 stores
        /// 7.
        /// </summary>
        public static EnumerationElement<int>[] ClockDivider_enum = new[]
        {
            new EnumerationElement<int> ("Divide By 1", 0),
            new EnumerationElement<int> ("Divide By 2", 1),
            new EnumerationElement<int> ("Divide By 4", 3),
            new EnumerationElement<int> ("Divide By 8", 7),
        };

        /// <summary>
        /// The codes are not contiguous: 1 and 5 have no entry, so a code read back as either
        /// matches no label.
        /// </summary>
        public static EnumerationElement<int>[] ClockDelayMode_enum = new[]
        {
            new EnumerationElement<int> ("No delay", 0),
            new EnumerationElement<int> ("Fine delay", 2),
            new EnumerationElement<int> ("Fine delay (lowest jitter)", 3),
            new EnumerationElement<int> ("Fine delay (full)", 4),
            new EnumerationElement<int> ("Super fine delay", 6)
        };

        #endregion
        #region chip-level configuration

        /// <summary>
        /// The DDC modes use codes 1 and 2, and the two special modes jump to 7 and 8.
        /// </summary>
        public static EnumerationElement<int>[] ChipAppMode_enum = new[]
        {
            new EnumerationElement<int>("Full Bandwidth", 0),
            new EnumerationElement<int>("DDC 0", 1),
            new EnumerationElement<int>("DDC 0 & 1", 2),
            new EnumerationElement<int>("NSR Mode", 7),
            new EnumerationElement<int>("VDR Mode", 8)
        };

        #endregion
        #region JESD

        /// <summary>
        /// The code is L minus one, so L = 2 stores 1.
        /// </summary>
        public static EnumerationElement<int>[] Jesd_L_enum = new[]
        {
            new EnumerationElement<int>("L = 1", 0),
            new EnumerationElement<int>("L = 2", 1),
        };

        //  use M=1 for 1 DDC, and M=2 for 2 DDCs
        public static EnumerationElement<int>[] Jesd_M_enum = new[]
        {
            new EnumerationElement<int>("M = 1", 0),
            new EnumerationElement<int>("M = 2", 1),
        };

        /// <summary>
        /// M = 4 is kept in a separate list from M = 1 and M = 2, and its code follows the same
        /// base-2 logarithm rule, giving 2.
        /// </summary>
        public static EnumerationElement<int>[] Jesd_M_enum_switch = new[]
        {
            new EnumerationElement<int>("M = 4", 2),
        };

        /// <summary>
        /// The code is the base-2 logarithm of F, so F = 8 stores 3.
        /// </summary>
        public static EnumerationElement<int>[] Jesd_F_enum = new[]
        {
            new EnumerationElement<int>("F = 1", 0),
            new EnumerationElement<int>("F = 2", 1),
            new EnumerationElement<int>("F = 4", 2),
            new EnumerationElement<int>("F = 8", 3),
        };

        /// <summary>
        /// As in the next list, the code is N minus one, so N = 8 stores 7 in both lists.
        /// </summary>
        public static EnumerationElement<int>[] Jesd_N8_enum = new[]
        {
            new EnumerationElement<int>("N = 7", 6),
            new EnumerationElement<int>("N = 8", 7),
        };

        /// <summary>
        /// This list covers N from 8 to 16, with codes 7 to 15.
        /// </summary>
        public static EnumerationElement<int>[] Jesd_N16_enum = new[]
        {
            new EnumerationElement<int>("N = 8", 7),
            new EnumerationElement<int>("N = 9", 8),
            new EnumerationElement<int>("N = 10", 9),
            new EnumerationElement<int>("N = 11", 10),
            new EnumerationElement<int>("N = 12", 11),
            new EnumerationElement<int>("N = 13", 12),
            new EnumerationElement<int>("N = 14", 13),
            new EnumerationElement<int>("N = 15", 14),
            new EnumerationElement<int>("N = 16", 15),
        };

        /// <summary>
        /// Subclass 0 is marked disabled and uses code 0, while subclass 1 uses code 1.
        /// </summary>
        public static EnumerationElement<int>[] Jesd_subclass_enum = new[]
        {
            new EnumerationElement<int>("Subclass 0 (disabled)", 0),
            new EnumerationElement<int>("Subclass 1", 1)
        };

        /// <summary>
        /// The code equals the number of control bits, from 0 to 3.
        /// </summary>
        public static EnumerationElement<int>[] Jesd_cs_enum = new[]
        {
            new EnumerationElement<int>("No control bits", 0),
            new EnumerationElement<int>("1 control bit", 1),
            new EnumerationElement<int>("2 control bits", 2),
            new EnumerationElement<int>("3 control bits", 3)
        };

        /// <summary>
        /// The code is N' minus one, so N' = 16 stores 15.
        /// </summary>
        public static EnumerationElement<int>[] Jesd_NP_enum = new[]
        {
            new EnumerationElement<int>("N' = 8", 7),
            new EnumerationElement<int>("N' = 16", 15),
        };

        #endregion
        #region DDC

        /// <summary>
        /// Channels A and B use codes 0 and 1, and channels C and D in the next list reuse the same
        /// codes, so a code alone does not show which pair it belongs to.
        /// </summary>
        public static EnumerationElement<int>[] ABDdc_Input = new[]
        {
            new EnumerationElement<int>("A", 0),
            new EnumerationElement<int>("B", 1),
        };

        public static EnumerationElement<int>[] CDDdc_Input = new[]
        {
            new EnumerationElement<int>("C", 0),
            new EnumerationElement<int>("D", 1),
        };

        /// <summary>
        /// Each label names one channel from each pair, so code 0 selects A or C and code 1 selects
        /// B or D.
        /// </summary>
        public static EnumerationElement<int>[] MasterDdc_Input = new[]
        {
            new EnumerationElement<int>("A/C", 0),
            new EnumerationElement<int>("B/D", 1),
        };

        /// <summary>
        /// Code 1 is the disabled 0 Hz setting, not code 0.
        /// </summary>
        public static EnumerationElement<int>[] Ddc_IF_mode = new[]
        {
            new EnumerationElement<int>("Variable IF", 0),
            new EnumerationElement<int>("0 Hz IF (disabled)", 1),
            new EnumerationElement<int>("Fs/4", 2),
            new EnumerationElement<int>("Test Mode", 3)
        };

        /// <summary>
        /// The entries are listed by factor, not by code, so /2 maps to code 3 and /4 maps to code
        /// 0; Ddc_Decimations holds the same pairs.
        /// </summary>
        public static EnumerationElement<int>[] Ddc_decimation = new[]
        {
            new EnumerationElement<int>("/2 (HB1)", 3),
            new EnumerationElement<int>("/4 (HB2 + HB1)", 0),
            new EnumerationElement<int>("/8 (HB3 + HB2 + HB1)", 1),
            new EnumerationElement<int>("/16 (HB4 + HB3 + HB2 + HB1)", 2),
        };

        /// <summary>
        /// Unlike the DDC list above, the chip-level code is the base-2 logarithm of the factor, so
        /// decimate by 8 stores 3.
        /// </summary>
        public static EnumerationElement<int>[] chip_decimation = new[]
        {
            new EnumerationElement<int>("Decimate by 1 (full sample rate)", 0),
            new EnumerationElement<int>("Decimate by 2", 1),
            new EnumerationElement<int>("Decimate by 4", 2),
            new EnumerationElement<int>("Decimate by 8", 3),
            new EnumerationElement<int>("Decimate by 16", 4),
        };

        /// <summary>
        /// Keys are decimation factors and values are their codes, matching Ddc_decimation entry
        /// for entry.
        /// </summary>
        public static Dictionary<int, int> Ddc_Decimations = new Dictionary<int, int>()
        {
            {2, 3},
            {4, 0},
            {8, 1},
            {16, 2}
        };

        /// <summary>
        /// This searches by value, so code 1 gives factor 8; a code with no entry, such as 4, makes
        /// First throw InvalidOperationException.
        /// </summary>
        public static Func<int, int> Ddc_Enum2Decimation = val => Ddc_Decimations.First(d => d.Value == val).Key;
        /// <summary>
        /// This looks up by key, so factor 16 gives code 2; a factor with no entry, such as 32,
        /// makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static Func<int, int> Ddc_Decimation2Enum = val => Ddc_Decimations[val];

        /// <summary>
        /// The bool is true for real output and false for complex output.
        /// </summary>
        public static EnumerationElement<bool>[] Ddc_c2r = new[]
        {
            new EnumerationElement<bool>("Complex", false),
            new EnumerationElement<bool>("Real", true)
        };

        #endregion
        #region Errors

        /// <summary>
        /// The negative codes mark rates above or below the allowed range, and the in-range bands
        /// use codes 0, 1, 3 and 5, listed by band rather than in rate order.
        /// </summary>
        public static EnumerationElement<int>[] LaneRateControl_enum = new[]
        {
            new EnumerationElement<int>("ERROR: Rate > 15 Gbps", -2),
            new EnumerationElement<int>("ERROR: Rate < 1.6875 Gbps", -1),
            new EnumerationElement<int>("6.75 Gbps - 13.5 Gbps", 0),
            new EnumerationElement<int>("3.375 Gbps - 6.75 Gbps", 1),
            new EnumerationElement<int>("13.5 Gbps - 15 Gbps", 3),
            new EnumerationElement<int>("1.6875 Gbps - 3.375 Gbps", 5),
        };

        /// <summary>
        /// Codes 0 to 3 give link states, and codes 4 to 7 carry limits divided by one million and
        /// cast to int, for example 240 and 600 MSPS, 1687 and 15000.
        /// </summary>
        public static EnumerationElement<int>[] JesdErrors_enum = new[]
        {
            new EnumerationElement<int>("JESD Not Ready", 0),
            new EnumerationElement<int>("JESD not Valid", 1),
            new EnumerationElement<int>("JESD Not Valid for Capture", 2),
            new EnumerationElement<int>("Ready", 3),
            new EnumerationElement<int>("Fadc < " + (int)(MinSampleSpeed/1000000M) + " MSPS", 4),
            new EnumerationElement<int>("Fadc > " + (int)(MaxSampleSpeed/1000000M) + " MSPS", 5),
            new EnumerationElement<int>("Lane rate < " + (int)(MinLaneRate/1000000M), 6),
            new EnumerationElement<int>("Lane rate > " + (int)(MaxLaneRate/1000000M),7),
        };

        #endregion
        #region Test modes

        /// <summary>
        /// Codes 9 to 14 are missing, so the ramp sits alone at code 15.
        /// </summary>
        public static EnumerationElement<int>[] TestModes = new[]
        {
            new EnumerationElement<int>("Off (Normal Operation)", 0),
            new EnumerationElement<int>("Midscale short", 1),
            new EnumerationElement<int>("Positive full scale", 2),
            new EnumerationElement<int>("Negative full scale", 3),
            new EnumerationElement<int>("Alternating checkerboard", 4),
            new EnumerationElement<int>("PN sequence - long", 5),
            new EnumerationElement<int>("PN sequence - short", 6),
            new EnumerationElement<int>("1/0 word toggle", 7),
            new EnumerationElement<int>("User pattern (set 0x551-8)", 8),
            new EnumerationElement<int>("Ramp output", 15)
        };

        /// <summary>
        /// Codes 9 to 13 are unused, and the two user-value modes take codes 14 and 15.
        /// </summary>
        public static EnumerationElement<int>[] JtxTestModes = new[]
        {
            new EnumerationElement<int>("Off (Normal Operation)", 0),
            new EnumerationElement<int>("Alt Checkerboard", 1),
            new EnumerationElement<int>("1/0 Word Toggle", 2),
            new EnumerationElement<int>("31-bit PN Sequence", 3),
            new EnumerationElement<int>("23-bit PN Sequence", 4),
            new EnumerationElement<int>("15-bit PN Sequence", 5),
            new EnumerationElement<int>("9-bit PN Sequence", 6),
            new EnumerationElement<int>("7-bit PN Sequence", 7),
            new EnumerationElement<int>("Ramp", 8),
            new EnumerationElement<int>("Repeat User Values", 14),
            new EnumerationElement<int>("Single-shot User Values", 15),
        };

        /// <summary>
        /// The test point code runs from 0 to 2 and is independent of the test mode codes above.
        /// </summary>
        public static EnumerationElement<int>[] JtxTestPoints = new[]
        {
            new EnumerationElement<int>("N' sample input", 0),
            new EnumerationElement<int>("10-bit data at 8/10 output", 1),
            new EnumerationElement<int>("8-bit data at scrabler input", 2),
        };

        #endregion
        #region Analog control

        /// <summary>
        /// Code 0 gives the largest range, 2.16 V, and codes 10 to 15 rise from 1.44 V in steps of
        /// 0.12 V.
        /// </summary>
        public static EnumerationElement<int>[] InputFullScale = new[]
        {
            new EnumerationElement<int>("2.16 V p-p", 0),
            new EnumerationElement<int>("1.44 V p-p", 10),
            new EnumerationElement<int>("1.56 V p-p", 11),
            new EnumerationElement<int>("1.68 V p-p", 12),
            new EnumerationElement<int>("1.80 V p-p", 13),
            new EnumerationElement<int>("1.92 V p-p", 14),
            new EnumerationElement<int>("2.04 V p-p", 15),
        };

        /// <summary>
        /// The code equals the current divided by 20 uA, so 120 uA stores 6 and 440 uA stores 22;
        /// the codes are even numbers from 6 to 22.
        /// </summary>
        public static EnumerationElement<int>[] InputBufferControl = new[]
        {
            new EnumerationElement<int>("120 uA", 6),
            new EnumerationElement<int>("160 uA", 8),
            new EnumerationElement<int>("200 uA", 10),
            new EnumerationElement<int>("240 uA", 12),
            new EnumerationElement<int>("280 uA", 14),
            new EnumerationElement<int>("320 uA", 16),
            new EnumerationElement<int>("360 uA", 18),
            new EnumerationElement<int>("400 uA", 20),
            new EnumerationElement<int>("440 uA", 22),
        };

        #endregion
        #region Application modes

        /// <summary>
        /// The filter choice is stored as code 0 for low-pass and code 1 for high-pass.
        /// </summary>
        public static EnumerationElement<int>[] NSRFilter = new[]
        {
            new EnumerationElement<int>("Low-pass Filter", 0),
            new EnumerationElement<int>("High-pass Filter", 1)
        };

        /// <summary>
        /// The two bandwidth options use codes 0 and 1, in order of increasing bandwidth.
        /// </summary>
        public static EnumerationElement<int>[] NSRMode = new[]
        {
            new EnumerationElement<int>("21% BW Mode", 0),
            new EnumerationElement<int>("28% BW Mode", 1)
        };

        /// <summary>
        /// Code 1 enables the extra decimation by 2, and code 0 disables it.
        /// </summary>
        public static EnumerationElement<int>[] NSRDecBy2 = new[]
        {
            new EnumerationElement<int>("Decimate by 2 disabled", 0),
            new EnumerationElement<int>("Decimate by 2 enabled", 1)
        };

        /// <summary>
        /// Code 0 selects the dual real inputs, and code 1 selects the dual complex inputs.
        /// </summary>
        public static EnumerationElement<int>[] VDRInputMode = new[]
        {
            new EnumerationElement<int>("Dual Real Mode", 0),
            new EnumerationElement<int>("Dual Complex Mode", 1)
        };

        /// <summary>
        /// As with the NSR bandwidths, the narrower option is code 0 and the wider option is code
        /// 1.
        /// </summary>
        public static EnumerationElement<int>[] VDRBWMode = new[]
        {
            new EnumerationElement<int>("25% BW Mode", 0),
            new EnumerationElement<int>("43% BW Mode", 1)
        };

        #endregion
#pragma warning restore 1591
    }
}

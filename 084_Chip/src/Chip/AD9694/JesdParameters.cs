/*
 * Collects the transmit-link parameters: the L, M, F, N, NP, K, S, HD, SCR and CS values, the
 * subclass, the lane rate and its control, the reference clock and its divider, the lock flags and
 * the error status. Each is created once in the constructor through the owner under a fixed name.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using Support.PluginExtensions;

namespace Chip.AD9694
{
    public class JesdParameters
    {
        public VirtualParameterEx<int> L { get; set; }
        public VirtualParameterEx<int> M { get; set; }
        public VirtualParameterEx<int> F { get; set; }
        public VirtualParameterEx<int> N { get; set; }
        public VirtualParameterEx<int> NP { get; set; }
        public VirtualParameterEx<int> K { get; set; }
        public VirtualParameterEx<int> S { get; set; }
        public VirtualParameterEx<bool> HD { get; set; }
        public VirtualParameterEx<bool> SCR { get; set; }
        public VirtualParameterEx<int> CS { get; set; }
        public VirtualParameterEx<int> Subclass { get; set; }
        public VirtualParameterEx<decimal> LaneRate { get; set; }
        public VirtualParameterEx<int> LaneRateControl { get; set; }
        public VirtualParameterEx<decimal> RefClock { get; set; }
        public VirtualParameterEx<decimal> RefClockDivider { get; set; }
        /// <summary>
        /// Get-only, so it can be assigned only in the constructor, while the other properties can
        /// be replaced with different parameter objects later.
        /// </summary>
        public VirtualParameterEx<int> ErrorJesd { get; }
        public VirtualParameterEx<int> Error { get; set; }
        public VirtualParameterEx<bool> Pll_lock { get; set; }
        public VirtualParameterEx<bool> Pll_lock_lost { get; set; }

        public JesdParameters(IChipControl owner)
        {
            L = owner.CreateParamEnum<int>("jtx_L", 1, ChipProperties.Jesd_L_enum);
            M = owner.CreateParamEnum<int>("jtx_M", 1, ChipProperties.Jesd_M_enum);
            F = owner.CreateParamEnum<int>("jtx_F", 1, ChipProperties.Jesd_F_enum);
            // N and NP share the value argument 15 but use separate enumeration tables.
            N = owner.CreateParamEnum<int>("jtx_N", 15, ChipProperties.Jesd_N16_enum);
            NP = owner.CreateParamEnum<int>("jtx_NP", 15, ChipProperties.Jesd_NP_enum);
            // K and S are created with CreateParam rather than CreateParamEnum, so they get no
            // enumeration table, and both start at 31.
            K = owner.CreateParam<int>("jtx_K", 31);
            S = owner.CreateParam<int>("jtx_S", 31);
            HD = owner.CreateParam("jtx_HD", true);
            SCR = owner.CreateParam("jtx_SCR", true);
            CS = owner.CreateParamRange<int>("jtx_CS", 0, 3, 0, 1);
            Subclass = owner.CreateParamEnum<int>("jesd-subclass", 0, ChipProperties.Jesd_subclass_enum);
            Pll_lock = owner.CreateParam<bool>("PLL_lock", false);
            Pll_lock_lost = owner.CreateParam<bool>("PLL_lock_lost", false);
            // 12000000000 does not fit in an int, so the literal is a long and new decimal(long)
            // carries it exactly.
            LaneRate = owner.CreateParam<decimal>("lane_rate", new decimal(12000000000));
            LaneRateControl = owner.CreateParamEnum<int>("lane_rate_control", 3, ChipProperties.LaneRateControl_enum);
            RefClock = owner.CreateParam<decimal>("ref_clock", new decimal(120000000));
            RefClockDivider = owner.CreateParam<decimal>("ref_clock_div", new decimal(20));
            ErrorJesd = owner.CreateParamEnum<int>("JesdValid", 0, ChipProperties.JesdErrors_enum);
        }

    }

}

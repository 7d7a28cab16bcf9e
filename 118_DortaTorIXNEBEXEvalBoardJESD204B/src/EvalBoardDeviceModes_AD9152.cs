using DortaTor.IXNEBEX.Ads7SeriesCommon;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    /// <summary>
    /// Unlike the AD9144 and AD9154 tables, no mode here is dual-link capable, so
    /// GetModesAvailForLink(true) returns an empty list.
    /// </summary>
    public class EvalBoardDeviceModes_AD9152 : EvalBoardDeviceModes
    {
        /// <summary>
        /// Modes 0 to 3 and 8 are not offered, so lookups for them throw in GetParams and return
        /// null in DetermineModeFromJESDParams.
        /// </summary>
        public EvalBoardDeviceModes_AD9152()
        {
            this.N = 16;
            this.Np = 16;

            // EvalBoardJesd204ModeParams is a tuple of M, L, S, F
            // M = 2, F = 1, S = 1, HD = 1, L = 4, JESD Mode 4
            this.ModeMap.Add(4, new EvalBoardJesd204ModeParams(4)
            {
                M = 2,
                L = 4,
                S = 1,
                F = 1,
                K = new int[] { 32 },
                HD = true,
                IsDualLinkCapable = false
            });

            // M = 2, F = 2, S = 2, HD = 0, L = 4, JESD Mode 5
            this.ModeMap.Add(5, new EvalBoardJesd204ModeParams(5)
            {
                M = 2,
                L = 4,
                S = 2,
                F = 2,
                K = new int[] { 16, 32 },
                HD = false,
                IsDualLinkCapable = false
            });

            // M = 2, F = 2, S = 1, HD = 0, L = 2, JESD Mode 6
            this.ModeMap.Add(6, new EvalBoardJesd204ModeParams(6)
            {
                M = 2,
                L = 2,
                S = 1,
                F = 2,
                K = new int[] { 16, 32 },
                HD = false,
                IsDualLinkCapable = false
            });

            // M = 2, F = 4, S = 1, HD = 0, L = 1, JESD Mode 7
            this.ModeMap.Add(7, new EvalBoardJesd204ModeParams(7)
            {
                M = 2,
                L = 1,
                S = 1,
                F = 4,
                K = new int[] { 16, 32 },
                HD = false,
                IsDualLinkCapable = false
            });

            // M = 1, F = 1, S = 1, HD = 1, L = 2, JESD Mode 9
            this.ModeMap.Add(9, new EvalBoardJesd204ModeParams(9)
            {
                M = 1,
                L = 2,
                S = 1,
                F = 1,
                K = new int[] { 32 },
                HD = true,
                IsDualLinkCapable = false
            });

            // M = 1, F = 2, S = 1, HD = 0, L = 1, JESD Mode 10
            this.ModeMap.Add(10, new EvalBoardJesd204ModeParams(10)
            {
                M = 1,
                L = 1,
                S = 1,
                F = 2,
                K = new int[] { 16, 32 },
                HD = false,
                IsDualLinkCapable = false
            });
        }
    }
}

using DortaTor.IXNEBEX.Ads7SeriesCommon;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    /// <summary>
    /// Also returned for the "AD80314" display name.
    /// </summary>
    public class EvalBoardDeviceModes_AD9144 : EvalBoardDeviceModes
    {
        /// <summary>
        /// Mode 8 is skipped, so keys run 0 to 7, then 9 and 10.
        /// </summary>
        public EvalBoardDeviceModes_AD9144()
        {
            this.N = 16;
            this.Np = 16;

            // EvalBoardJesd204ModeParams is a tuple of M, L, S, F.

            // M = 4, F = 1, S = 1, HD = 1, L = 8, JESD Mode 0
            this.ModeMap.Add(0, new EvalBoardJesd204ModeParams(0) { M = 4, L = 8, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = false });

            // M = 4, F = 2, S = 2, HD = 0, L = 8, JESD Mode 1
            this.ModeMap.Add(1, new EvalBoardJesd204ModeParams(1) { M = 4, L = 8, S = 2, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });

            // M = 4, F = 2, S = 1, HD = 0, L = 4, JESD Mode 2
            this.ModeMap.Add(2, new EvalBoardJesd204ModeParams(2) { M = 4, L = 4, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });

            // M = 4, F = 4, S = 1, HD = 0, L = 2, JESD Mode 3
            this.ModeMap.Add(3, new EvalBoardJesd204ModeParams(3) { M = 4, L = 2, S = 1, F = 4, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });

            // M = 2, F = 1, S = 1, HD = 1, L = 4, JESD Mode 4
            this.ModeMap.Add(4, new EvalBoardJesd204ModeParams(4) { M = 2, L = 4, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = true });

            // M = 2, F = 2, S = 2, HD = 0, L = 4, JESD Mode 5
            this.ModeMap.Add(5, new EvalBoardJesd204ModeParams(5) { M = 2, L = 4, S = 2, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });

            // M = 2, F = 2, S = 1, HD = 0, L = 2, JESD Mode 6
            this.ModeMap.Add(6, new EvalBoardJesd204ModeParams(6) { M = 2, L = 2, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });

            // M = 2, F = 4, S = 1, HD = 0, L = 1, JESD Mode 7
            this.ModeMap.Add(7, new EvalBoardJesd204ModeParams(7) { M = 2, L = 1, S = 1, F = 4, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });

            // M = 1, F = 1, S = 1, HD = 1, L = 2, JESD Mode 9
            this.ModeMap.Add(9, new EvalBoardJesd204ModeParams(9) { M = 1, L = 2, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = true });

            // M = 1, F = 2, S = 1, HD = 0, L = 1, JESD Mode 10
            this.ModeMap.Add(10, new EvalBoardJesd204ModeParams(10) { M = 1, L = 1, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
        }
    }
}

/*
 * Defines the AD9154 mode table: ten modes, 0 to 7 plus 9 and 10, with N = Np = 16 and entries
 * identical to the AD9144 table. The four-converter modes are single-link only. The two- and
 * one-converter modes are dual-link capable.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    public class EvalBoardDeviceModes_AD9154 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModes_AD9154()
        {
            this.N = 16;
            this.Np = 16;

            // EvalBoardJesd204ModeParams is a tuple of M, L, S, F
            this.ModeMap.Add(0, new EvalBoardJesd204ModeParams(0) { M = 4, L = 8, S = 1, F = 1, K = new int[] { 32 }, HD = true,  IsDualLinkCapable = false  });
            this.ModeMap.Add(1, new EvalBoardJesd204ModeParams(1) { M = 4, L = 8, S = 2, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
            this.ModeMap.Add(2, new EvalBoardJesd204ModeParams(2) { M = 4, L = 4, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
            // F follows the JESD204B relation F = M x Np x S / (8 x L). Here 4 x 16 x 1 / (8 x 2)
            // = 4, and mode 0 gives 64 / 64 = 1.
            this.ModeMap.Add(3, new EvalBoardJesd204ModeParams(3) { M = 4, L = 2, S = 1, F = 4, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });

            // GetModesAvailForLink(true) returns the seven entries from this one down. Modes 0 to
            // 3 are left out for dual link.
            this.ModeMap.Add(4, new EvalBoardJesd204ModeParams(4) { M = 2, L = 4, S = 1, F = 1, K = new int[] { 32 }, HD = true,  IsDualLinkCapable = true  });
            this.ModeMap.Add(5, new EvalBoardJesd204ModeParams(5) { M = 2, L = 4, S = 2, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
            this.ModeMap.Add(6, new EvalBoardJesd204ModeParams(6) { M = 2, L = 2, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
            this.ModeMap.Add(7, new EvalBoardJesd204ModeParams(7) { M = 2, L = 1, S = 1, F = 4, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });

            // No mode 8 exists, so GetParams(8) throws KeyNotFoundException for this board.
            this.ModeMap.Add(9, new EvalBoardJesd204ModeParams(9) { M = 1, L = 2, S = 1, F = 1, K = new int[] { 32 }, HD = true,  IsDualLinkCapable = true  });
            this.ModeMap.Add(10, new EvalBoardJesd204ModeParams(10) { M = 1, L = 1, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
        }
    }
}

/*
 * Defines the AD9136 mode table: the same six modes, 8 through 13, with the same M, L, S, F, K and
 * flags as the AD9135 table, but with N = 16. Parameter lookups therefore resolve the same way on
 * both boards.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    public class EvalBoardDeviceModes_AD9136 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModes_AD9136()
        {
            this.N = 16;
            this.Np = 16;

            // EvalBoardJesd204ModeParams is a tuple of M, L, S, F
            this.ModeMap.Add(8, new EvalBoardJesd204ModeParams(8) { M = 1, L = 4, S = 2, F = 1, K = new int[] { 32 }, HD = true,  IsDualLinkCapable = true   });
            // DetermineModeFromJESDParams(1, 2, 1, 1) matches only this entry and returns mode 9.
            this.ModeMap.Add(9, new EvalBoardJesd204ModeParams(9) { M = 1, L = 2, S = 1, F = 1, K = new int[] { 32 }, HD = true,  IsDualLinkCapable = true   });
            this.ModeMap.Add(10, new EvalBoardJesd204ModeParams(10) { M = 1, L = 1, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });

            // Keys must be unique, because Dictionary.Add throws ArgumentException on a repeated
            // mode number. That would fail this constructor and with it the factory call.
            this.ModeMap.Add(11, new EvalBoardJesd204ModeParams(11) { M = 2, L = 8, S = 2, F = 1, K = new int[] { 32 }, HD = true,  IsDualLinkCapable = false  });
            this.ModeMap.Add(12, new EvalBoardJesd204ModeParams(12) { M = 2, L = 4, S = 1, F = 1, K = new int[] { 32 }, HD = true,  IsDualLinkCapable = false  });
            this.ModeMap.Add(13, new EvalBoardJesd204ModeParams(13) { M = 2, L = 2, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
        }
    }
}

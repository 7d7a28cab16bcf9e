/*
 * Defines the AD9135 mode table: six modes numbered 8 through 13, with N = 11 and Np = 16.
 */
namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    public class EvalBoardDeviceModes_AD9135 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModes_AD9135()
        {
            this.N = 11;
            this.Np = 16;

            // EvalBoardJesd204ModeParams is a tuple of M, L, S, F
            this.ModeMap.Add(8,  new EvalBoardJesd204ModeParams(8)  { M = 1, L = 4, S = 2, F = 1, K = new int[] { 32 }, HD = true,  IsDualLinkCapable = true   });
            this.ModeMap.Add(9,  new EvalBoardJesd204ModeParams(9)  { M = 1, L = 2, S = 1, F = 1, K = new int[] { 32 }, HD = true,  IsDualLinkCapable = true   });
            // In this table, modes with F = 2 allow K of 16 or 32, while F = 1 modes allow only
            // 32. HD is set only on the F = 1 modes.
            this.ModeMap.Add(10, new EvalBoardJesd204ModeParams(10) { M = 1, L = 1, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });

            // Modes 11 to 13 use two converters and are not dual-link capable. So
            // GetModesAvailForLink(true) offers only modes 8 to 10.
            this.ModeMap.Add(11, new EvalBoardJesd204ModeParams(11) { M = 2, L = 8, S = 2, F = 1, K = new int[] { 32 }, HD = true,  IsDualLinkCapable = false  });
            this.ModeMap.Add(12, new EvalBoardJesd204ModeParams(12) { M = 2, L = 4, S = 1, F = 1, K = new int[] { 32 }, HD = true,  IsDualLinkCapable = false  });
            this.ModeMap.Add(13, new EvalBoardJesd204ModeParams(13) { M = 2, L = 2, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
        }
    }
}

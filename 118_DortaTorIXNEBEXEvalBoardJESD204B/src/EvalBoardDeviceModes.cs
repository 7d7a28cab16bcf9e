/*
 * Holds one board's JESD204 mode table, keyed by mode number, which subclass constructors fill
 * through ModeMap. It answers lookups over that table by key, by dual-link capability, or by
 * matching M, L, S and F.
 */
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1
{
    public abstract class EvalBoardDeviceModes
    {
        public EvalBoardDeviceModes()
        {
            ModeMap = new Dictionary<int, EvalBoardJesd204ModeParams>();
        }

        public int N { get; set; }

        public int Np { get; set; }

        public Dictionary<int, EvalBoardJesd204ModeParams> ModeMap { get; private set; }

        public EvalBoardJesd204ModeParams GetParams(int mode)
        {
            // Throws KeyNotFoundException when this board defines no such mode.
            return this.ModeMap[mode];
        }

        public List<EvalBoardJesd204ModeParams> GetModesAvailForLink(bool dualLinkOnly)
        {
            if (dualLinkOnly)
            {
                return ModeMap.Values.Where(t => t.IsDualLinkCapable).ToList();
            }
            else
            {
                return ModeMap.Values.ToList();
            }
        }

        public EvalBoardJesd204ModeParams DetermineModeFromJESDParams(int m, int l, int s, int f)
        {
            // Returns null when nothing matches; if several entries match, the first in dictionary
            // order wins.
            EvalBoardJesd204ModeParams modeParams = ModeMap.Values.FirstOrDefault(t => t.M == m && t.L == l && t.S == s && t.F == f);

            return modeParams;
        }
    }
}

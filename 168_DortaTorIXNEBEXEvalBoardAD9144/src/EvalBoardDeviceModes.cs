/*
 * Keeps a per-device table of mode records keyed by mode number. Callers can look a record up by
 * number, list records filtered by dual-link capability, or find the record whose M, L, S and F
 * all match. Subclasses fill the table in their constructors.
 */
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.IXNEBEX.EvalBoard.AD9144
{
    public abstract class EvalBoardDeviceModes
    {
        public EvalBoardDeviceModes()
        {
            // The table is created empty here because this base constructor runs before a subclass
            // constructor body, which then adds that device's entries.
            ModeMap = new Dictionary<int, EvalBoardJesd204ModeParams>();
        }

        public int N { get; set; }

        public int Np { get; set; }

        public Dictionary<int, EvalBoardJesd204ModeParams> ModeMap { get; private set; }

        /// <summary>
        /// Uses the dictionary indexer, so a number missing from the table throws
        /// KeyNotFoundException.
        /// </summary>
        public EvalBoardJesd204ModeParams GetParams(int mode)
        {
            return ModeMap[mode];
        }

        /// <summary>
        /// Each call builds a new list, but its elements are the same record objects held in
        /// ModeMap.
        /// </summary>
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

        /// <summary>
        /// Returns null when no record matches all four values.
        /// </summary>
        public EvalBoardJesd204ModeParams DetermineModeFromJESDParams(int m, int l, int s, int f)
        {
            return ModeMap.Values.FirstOrDefault(t => t.M == m && t.L == l && t.S == s && t.F == f);
        }
    }

    /// <summary>
    /// These are the JESD204 mode parameters for a single mode on the eval board for 
    /// one of these devices: AD9135, AD9136, AD9144, AD9152, or AD9154
    /// </summary>
    public class EvalBoardJesd204ModeParams
    {
        public EvalBoardJesd204ModeParams(int mode)
        {
            Mode = mode;
        }

        public int Mode { get; private set; }
        public int M { get; set; }
        public int L { get; set; }
        public int S { get; set; }
        public int F { get; set; }
        public int[] K { get; set; }
        public bool HD { get; set; }
        public bool IsDualLinkCapable { get; set; }

        public override string ToString()
        {
            return "Mode " + Mode;
        }
    }
}

/*
 * Holds a full JESD204 parameter set in memory. Every new instance starts from the values in
 * SetDefaults. SetJesd204Params copies all fifteen values from any IJesd204Params, including the
 * register-backed controller. GetJesd204Params returns a new, separate instance, so a caller can
 * take a snapshot and later restore it without sharing state.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public class Jesd204Params : IJesd204Params
    {
        public Jesd204Params()
        {
            // Calling SetDefaults here means a fresh instance already holds a usable set rather
            // than all zeros.
            SetDefaults();
        }

        public void SetDefaults()
        {
            // These are plain counts, not register encodings. The register controller subtracts 1
            // when writing L, F, K, N, Np, M, S and MFrames.
            SubClass = SubclassMode.One;
            MFrames = 4;
            L = 1;
            F = 4;
            K = 8;
            Scrambling = true;
            N = 16;
            Np = 16;
            DId = 0;
            BId = 0;
            M = 1;
            CS = 0;
            S = 1;
            HD = false;
            CF = 0;
        }

        public SubclassMode SubClass { get; set; }
        public byte MFrames { get; set; }
        public byte L { get; set; }
        public byte F { get; set; }
        public byte K { get; set; }
        public bool Scrambling { get; set; }
        public byte N { get; set; }
        public byte Np { get; set; }
        public byte DId { get; set; }
        public byte BId { get; set; }
        public byte M { get; set; }
        public byte CS { get; set; }
        public byte S { get; set; }
        public bool HD { get; set; }
        public byte CF { get; set; }

        /// <summary>
        /// Every one of the fifteen properties is overwritten. A null argument fails at the first
        /// property access.
        /// </summary>
        public void SetJesd204Params(IJesd204Params jesd204Params)
        {
            SubClass = jesd204Params.SubClass;
            MFrames = jesd204Params.MFrames;
            L = jesd204Params.L;
            F = jesd204Params.F;
            K = jesd204Params.K;
            Scrambling = jesd204Params.Scrambling;
            N = jesd204Params.N;
            Np = jesd204Params.Np;
            DId = jesd204Params.DId;
            BId = jesd204Params.BId;
            M = jesd204Params.M;
            CS = jesd204Params.CS;
            S = jesd204Params.S;
            HD = jesd204Params.HD;
            CF = jesd204Params.CF;
        }

        public IJesd204Params GetJesd204Params()
        {
            // The constructor first applies the defaults, and then the initializer overwrites all
            // fifteen values with this instance's values.
            Jesd204Params j = new Jesd204Params
            {
                SubClass = SubClass,
                MFrames = MFrames,
                L = L,
                F = F,
                K = K,
                Scrambling = Scrambling,
                N = N,
                Np = Np,
                DId = DId,
                BId = BId,
                M = M,
                CS = CS,
                S = S,
                HD = HD,
                CF = CF
            };
            return j;
        }
    }
}

/*
 * Holds one JESD204 link configuration as plain mutable properties, filled with default values
 * when it is constructed.
 */
using DortaTor.HsxEvalPack.Jesd204Lib;

namespace DortaTor.HsxEvalPack.Jesd204Lib
{
    public class Jesd204LinkParams : IJesd204LinkParams
    {
        public Jesd204LinkParams()
        {
            SetDefaults();
        }

        /// <summary>
        /// Resets every property except E to its default, so calling it again overwrites earlier
        /// settings. E is never assigned here, so it stays 0 after construction and keeps any value
        /// set later.
        /// </summary>
        public void SetDefaults()
        {
            SubClass = 0;
            MFrames = 4;
            L = 1;
            F = 4;
            K = 32;
            Scrambling = true;
            N = 16;
            Np = 16;
            DId = 0;
            BId = 0;
            M = 1;
            CS = 0;
            S = 1;
            // jesd revB options
            HD = false;
            CF = 0;
        }
        /// <summary>
        /// SubClass and MFrames exist only on this class, so code that holds just the interface
        /// cannot see them.
        /// </summary>
        public uint SubClass { get; set; }
        public uint MFrames { get; set; }
        public uint L { get; set; }
        public uint F { get; set; }
        public uint K { get; set; }
        public bool Scrambling { get; set; }
        public uint N { get; set; }
        public uint Np { get; set; }
        public uint DId { get; set; }
        public uint BId { get; set; }
        public uint M { get; set; }
        public uint CS { get; set; }
        public uint S { get; set; }
        public  bool HD {get; set;}
        public uint CF {get; set;}
        public uint E {get; set; }     
    }
}

using System.Linq;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Lvds
{
    /// <summary>
    /// This class pipes through regIo and memIo interfaces from outside the 
    /// LibAds7 library to the FMC_LVDS components, hiding ther implementations
    /// from dependant programs.
    /// </summary>
    public class Ads7SeriesLvdsIo
    {
        #region Properties
        /// <summary>
        /// A plain holder for the register and memory interfaces; nothing here checks that they are
        /// set.
        /// </summary>
        public IAds7FpgaRegIo BaseRegs { get; set; }
        public IAds7FpgaRegIo Ddr1Regs { get; set; }
        public IAds7FpgaRegIo Ddr2Regs { get; set; }
        public IAds7FpgaRegIo Lvds1Regs { get; set; }
        public IAds7FpgaRegIo Lvds2Regs { get; set; }
        public IAds7FpgaMemIo Memory1Io { get; set; }
        public IAds7FpgaMemIo Memory2Io { get; set; }
        #endregion
    }
}

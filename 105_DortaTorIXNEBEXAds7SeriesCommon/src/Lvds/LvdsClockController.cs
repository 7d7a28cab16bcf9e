/*
 * Reports the FMC_LVDS data clock from a 32-bit frequency counter register.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Lvds
{
    /// <summary>
    /// This class implements base clock functionality for the FMC_LVDS module.
    /// </summary>
    public class LvdsClockController : ILvdsCoreClocks
    {

        private IAds7FpgaRegIo regIo;

        public LvdsClockController(IAds7FpgaRegIo regIo)
        {
            this.regIo = regIo;
        } 

        #region Implementation of ILvdsCoreClocks

        public double DataClockFrequency
        {
            // The count is multiplied by ten, so 1,000,000 gives 10,000,000.
            get { return regIo.ReadRegister32(FPGARegisterMap.FMC_LVDS.FCNTR3.Address) * 10d; }
        }

        public bool DataClockDetected
        {
            // A frequency of 1000 or less, such as a count of 100, means no clock.
            get { return DataClockFrequency > 1e3; }
        }
        #endregion
    }
}

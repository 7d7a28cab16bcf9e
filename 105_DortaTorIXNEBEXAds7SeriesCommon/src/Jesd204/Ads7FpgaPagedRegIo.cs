using System.Linq;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    /// <summary>
    /// This class handles ABULA for the FMC_JESD204 module's paged registers.
    /// It's used mostly for utilizing the buffer queue, which uses Tx0 or Rx0 registers
    /// to store and read sequential data locations.
    /// 
    /// In each transceiver core there are common memories. To save address space in the
    /// HSTSEL_ADDR space multiple memory areas are multiplexed. To select which is accessed, however,
    /// there must be a page select that's used to dictate what register locations in each multiplexed
    /// memory we have access to. This APIs encapsulates the page select so HSTSEL_ADDR this APIs page
    /// select is transparent. It is also used to access paged registers at higher level APIs.
    /// </summary>
    public class Ads7FpgaPagedRegIo
    {
        #region Private Members

        private IAds7FpgaRegIo jesdRegIo = null;
        /// <summary>
        /// This lock serialises callers through this object only, while the Lock and UnLock calls
        /// on jesdRegIo cover the interface.
        /// </summary>
        private object lockObj = new object();

        #endregion Private Members

        public Ads7FpgaPagedRegIo(IAds7FpgaRegIo jesdRegIo, uint pageSelectReg)
        {
            this.jesdRegIo = jesdRegIo;
            this.PageSelectReg = pageSelectReg;
        }

        // default implementation for initialization with FMC_JESD204.TX_PAGE
        public Ads7FpgaPagedRegIo(IAds7FpgaRegIo jesdRegIo)
        {
            this.jesdRegIo = jesdRegIo;
            this.PageSelectReg = FPGARegisterMap.FMC_JESD204.TX_PAGE.Address;
        }

        /// <summary>
        /// this is passed in from FpgaRegisterMap. It defaults to TX_PAGE register if one isn't available in FpgaRegisterMap
        /// </summary>
        public uint PageSelectReg { get; }

        #region API

        /// <summary>
        /// Call this to read a buffer queue TxX0 or RxX0 register.
        /// It is mostly used to WRBCNT and RDBCNT for the buffer queue.
        /// </summary>
        public byte ReadRegister(uint reg)
        {
            try
            {
                lock (lockObj)
                {
                    jesdRegIo.Lock();
                    // Only the upper nibble of the current page is kept, so the restore after the
                    // access clears any lower select bits.
                    byte pageReg = (byte)(jesdRegIo.ReadRegister(PageSelectReg) & 0xF0);
                    // The validation result is ignored, so access goes ahead even when the page
                    // value fails the check.
                    ValidatePageRequest(pageReg);
                    // Lower nibble 0x1 selects the page used for the TX0 or RX0 buffer queue
                    // registers.
                    byte loopUpPage = (byte)(((pageReg)&0xf0) | 0x1);
                    jesdRegIo.WriteRegister(PageSelectReg, loopUpPage);
                    byte val = jesdRegIo.ReadRegister(reg);
                    jesdRegIo.WriteRegister(PageSelectReg, pageReg);
                    return val;
                }
            }
            finally
            {
                // UnLock runs even if Lock or a register access throws.
                jesdRegIo.UnLock();
            }
        }

        /// <summary>
        /// Call this to write a buffer queue TxX0 or RxX0 register.
        /// It is mostly used for ABULA.
        /// </summary>
        public void WriteRegister(uint reg, byte value)
        {
            try
            {
                lock (lockObj)
                {
                    jesdRegIo.Lock();
                    byte txPage = (byte)(jesdRegIo.ReadRegister(PageSelectReg) & 0xF0);
                    ValidatePageRequest(txPage);
                    //Set the Asper page for TX0 or RX0 access
                    byte asperPage = (byte)(((txPage) & 0xf0) | 0x1);
                    jesdRegIo.WriteRegister(PageSelectReg, asperPage);
                    jesdRegIo.WriteRegister(reg, value);
                    jesdRegIo.WriteRegister(PageSelectReg, txPage);
                    return;
                }
            }
            finally
            {
                jesdRegIo.UnLock();
            }
        }

        /// <summary>
        /// Call this to read a paged register.
        /// It mostly used for Rx controls.
        /// </summary>
        /// <param name="framerNum"> 0 = select framer_0, 1 = selects framer_1, -1 = selects both</param>
        /// <param name="reg">paged register</param>
        public byte ReadRegister(int framerNum, uint reg)
        {
            try
            {
                lock (lockObj)
                {
                    jesdRegIo.Lock();
                    byte txPage = (byte)(jesdRegIo.ReadRegister(PageSelectReg) & 0xF0);
                    this.ValidatePageRequest(txPage);
                    // framerNum -1 sets both select bits (3); otherwise it sets bit framerNum, so
                    // 0 gives 1 and 1 gives 2.
                    byte txPageBits = framerNum == -1 ? (byte)(txPage | 3) : (byte)(txPage | 1 << framerNum);
                    jesdRegIo.WriteRegister(PageSelectReg, txPageBits);
                    byte val = jesdRegIo.ReadRegister(reg);
                    // Writes back only the upper nibble that was read, not the full original page
                    // value.
                    jesdRegIo.WriteRegister(PageSelectReg, txPage);

                    return val;
                }
            }
            finally
            {
                jesdRegIo.UnLock();
            }
        }

        /// <summary>
        /// Call this to write a paged register.
        /// It mostly used for Rx ABULA from the GUI.
        /// </summary>
        /// <param name="framerNum"> 0 = select framer_0, 1 = selects framer_1, -1 = selects both</param>
        /// <param name="reg">paged register</param>
        public void WriteRegister(int framerNum, uint reg, byte value)
        {
            try
            {
                lock (lockObj)
                {
                    jesdRegIo.Lock();
                    byte txPage = (byte)(jesdRegIo.ReadRegister(PageSelectReg) & 0xF0);
                    ValidatePageRequest(txPage);
                    // framerNum -1 sets both select bits (3); otherwise it sets bit framerNum.
                    byte txPageBits = framerNum == -1 ? (byte)(txPage | 3) : (byte)(txPage | 1 << framerNum);
                    jesdRegIo.WriteRegister(PageSelectReg, txPageBits);
                    jesdRegIo.WriteRegister(reg, value);
                    jesdRegIo.WriteRegister(PageSelectReg, txPage);
                    return;
                }
            }
            finally
            {
                jesdRegIo.UnLock();
            }

        }
        #endregion API

        #region Private Implementation Methods

        private bool ValidatePageRequest (byte txPageReg)
        {
            // Check that you're not trying to set the paging register to the defaut value of 0.
            if ((txPageReg & 0xF0) == 0)
                return false;

            // Check if you're trying to set the clocked lanes, which shouldn't be done if you're trying to just access a paged register.
            if ((txPageReg & 0xC0) != 0)
                return false;

            return true;
        }
        #endregion Private Implementation Methods
    }
}

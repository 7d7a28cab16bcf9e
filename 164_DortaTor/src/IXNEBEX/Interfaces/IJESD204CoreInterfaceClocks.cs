namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Defines access to PLLs determined by layout of IXNEBEX
    /// </summary>
    public interface IJESD204CoreInterfaceClocks
    {
        /// <summary>
        /// The frequency of the QPLL when clock reference is the VCXO (250 MHz)
        /// </summary>
        double QpllRefClkFreq { get;  }

        /// <summary>
        /// The frequency of the CPLL when clock reference is the VCXO (125 MHz)
        /// </summary>
        double CpllRefClkFreq { get; }

        /// <summary>
        /// The clock chip controlling the reference clock to the MGT (2 = VCXO)
        /// </summary>
        int TxRefClkNum { get; }

        /// <summary>
        /// The clock chip controlling the reference clock to the MGT (2 = VCXO)
        /// </summary>
        int RxRefClkNum { get; }

        /// <summary>
        /// The type of PLL selected
        /// </summary>
        Jesd204PllType TxPllSelected { get; }

        /// <summary>
        /// The type of PLL selected
        /// </summary>
        Jesd204PllType RxPllSelected { get; }

        /// <summary>
        /// Indication of if the TX PLL has locked upon configuration
        /// </summary>
        bool TxPllLocked { get; }

        /// <summary>
        /// Indication of if the RX PLL has locked upon configuration
        /// </summary>
        bool RxPllLocked { get; }

        /// <summary>
        /// Set if auto selection of PLL according to line rate is to be used.
        /// </summary>
        bool AutoPllSelect { get; set; }

        /// <summary>
        /// Configures the clocks, specifying the type of transciever and type of pll to use.  The type of PLL is just
        /// for quickly setting the reference clock but will be overriden by AutoPllSelect if that is set.  Reference
        /// clock num is the index into the Reference Clocks master array.  This should be as low of an index as possible
        /// to avoid any invalid PLLs.
        /// </summary>
        /// <param name="xcvrType"></param>
        /// <param name="pllType"></param>
        /// <param name="refClockNum"></param>
        void Configure(Jesd204XcvrType xcvrType, Jesd204PllType pllType, int refClockNum);

        /// <summary>
        /// Resets the transceivers and clock settings
        /// </summary>
        void Reset();

        /// <summary>
        /// Synchronizes the TX clocks
        /// </summary>
        /// <param name="force">If set, a reset of the core is performed first</param>
        bool SyncClocks(bool force);

    }
}

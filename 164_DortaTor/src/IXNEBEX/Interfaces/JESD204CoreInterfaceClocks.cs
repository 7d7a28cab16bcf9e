namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Describes the interface necessary to control clocks on the board.
    /// </summary>
    public abstract class JESD204CoreInterfaceClocks
    {
        #region Type Definitions

        /// <summary>
        /// Enumeration of interface transceiver PLL types.
        /// </summary>
        public enum Jesd204PllType { CPLL, QPLL };

        #endregion   // Type Definition

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        protected JESD204CoreInterfaceClocks()
        {
        }

        #endregion   // constructor

        #region Abstract Methods

        /// <summary>
        /// Reset
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Enables or disables auto selection between QPLL and CPLL.
        /// </summary>
        public abstract bool AutoPllSelect { get; set; }

        /// <summary>
        /// Configures the PLL, Reference Clock pair for a JESD204 Core Rx or Tx link.
        /// </summary>
        /// <param name="xcvrType">The interface transceiver object to configure, either Tx or Rx.</param>
        /// <param name="pllType">The transceiver pll to use for clock setup.</param>
        /// <param name="refClockNum">Defines which PLL reference clock to select.</param>
        public abstract void Configure(JESD204Core.Jesd204XcvrType xcvrType,
            JESD204CoreInterfaceClocks.Jesd204PllType pllType, int refClockNum);

        /// <summary>
        /// Synchronizes the Tx and Rx clocks. Useful if the user wants to reset the clock
        /// system and try to reacquire lock on the core.
        /// </summary>
        /// <param name="force">Forces a clock domain reset if True, does non disruptive reacquire lock if False.</param>
        /// <returns>Returns True if the clock domains synchronize, else False.</returns>
        public abstract bool SyncClocks(bool force);

        /// <summary>
        /// Gets the frequency of the currently selected QPLL used to derive the reference clock for the
        /// interface core.
        /// </summary>
        public abstract double QpllRefClkFreq { get; }

        /// <summary>
        /// Gets the frequency of the currently selected CPLL used to derive the reference clock for the Tx
        /// interface core.
        /// </summary>
        public abstract double CpllRefClkFreq { get; }

        /// <summary>
        /// Gets the Tx Reference Clock currently selected by the PLL.
        /// </summary>
        public abstract int TxRefClkNum { get; }

        /// <summary>
        /// Gets the Rx Reference Clock currently selected by the PLL.
        /// </summary>
        public abstract int RxRefClkNum { get; }

        /// <summary>
        /// Gets the PLL type (CPLL, QPLL) that is driving the Tx Core.
        /// </summary>
        public abstract JESD204CoreInterfaceClocks.Jesd204PllType TxPllSelected { get; }

        /// <summary>
        /// Gets the PLL type (CPLL, QPLL) that is driving the Rx Core.
        /// </summary>
        public abstract JESD204CoreInterfaceClocks.Jesd204PllType RxPllSelected { get; }

        /// <summary>
        /// Gets the current pll locked status.
        /// </summary>
        public abstract bool TxPllLocked { get; }

        /// <summary>
        /// Gets the current pll locked status.
        /// </summary>
        public abstract bool RxPllLocked { get; }

        #endregion   // Abstract methods
    }
}

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Describes the interface necessary to control physical and logical
    /// components of a JESD204 interface on a board.
    /// </summary>
    public abstract class JESD204Core
    {
        #region Type Definitions

        /// <summary>
        /// Enumeration of transceiver directions in the interface.
        /// </summary>
        public enum Jesd204XcvrType { Tx, Rx };

        #endregion   // Type Definitions

        #region Abstract Properties

        /// <summary>
        /// Gets object that exposes Tx interface controls.
        /// </summary>
        public abstract JESD204CoreInterfaceTx Tx { get; }

        /// <summary>
        /// Gets object that exposes Rx interface controls.
        /// </summary>
        public abstract JESD204CoreInterfaceRx Rx { get; }

        /// <summary>
        /// Gets the object that exposes the board clock controls.
        /// </summary>
        public abstract JESD204CoreInterfaceClocks Clocks { get; }

        #endregion   // Abstract Properties

        #region Internal APIs

        /// <summary>
        /// Constructor for the interface object. Accessible by derived classes only.
        /// </summary>
        protected JESD204Core()
        {
        }

        #endregion
    }
}

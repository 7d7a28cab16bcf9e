namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Describes the interface necessary to control physical and logical
    /// components of a LVDS interface on a board.
    /// </summary>
    public abstract class LvdsCore
    {
        #region Constructor
        /// <summary>
        /// Constructor for the interface object. Accessible by derived classes only.
        /// </summary>
        protected LvdsCore()
        {
        }
        #endregion

        /// <summary>
        /// Gets object that exposes the LvdsCoreClocks object controls.
        /// </summary>
        public abstract LvdsCoreClocks Clocks { get; }

        /// <summary>
        /// Gets object that exposes Tx interface controls.
        /// </summary>
        public abstract LvdsCoreTx Tx { get; }
    }
}

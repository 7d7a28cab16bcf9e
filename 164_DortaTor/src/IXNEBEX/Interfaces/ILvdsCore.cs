namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// A representation of the interface powering serial playback of data - or LVDS.
    /// </summary>
    public interface ILvdsCore
    {
        /// <summary>
        /// Gets a reference to the clock core.
        /// </summary>
        /// <value>The clocks in the LVDS subsystem used to clock serial data and counter values.</value>
        ILvdsCoreClocks Clocks
        {
            // The clock object is shared by serial data and counter values, so changing its
            // settings affects both paths at once.
            get;
        }

        /// <summary>
        /// Gets a reference to the Tx (as opposed to Rx) data path.
        /// </summary>
        /// <value>
        /// The transmitting path to/from the PC.
        /// </value>
        ILvdsCoreTx Tx
        {
            // Only the transmit path is exposed; this interface offers no receive path.
            get;
        }
    }
}

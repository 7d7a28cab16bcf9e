namespace DortaTor.IXNEBEX.Interfaces.Enumerations
{
    /// <summary>
    /// Defines Port width
    /// </summary>
    public enum LVDSPortWidth
    {
        /// <summary>
        /// Both ports in use, value 0.
        /// </summary>
        DualPort = 0,
        /// <summary>
        /// One port in use, value 1.
        /// </summary>
        SinglePort = 1,
        /// <summary>
        /// The same widths by the names of the SDP-H1 (16 bits over both ports, 8 over one) and the ADS7 series.
        /// </summary>
        Bit16 = DualPort,
        Bit8 = SinglePort,
        Dual = DualPort,
    }
}

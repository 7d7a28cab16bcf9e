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
    }
}

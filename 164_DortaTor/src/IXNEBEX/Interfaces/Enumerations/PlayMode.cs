namespace DortaTor.IXNEBEX.Interfaces.Enumerations
{
    /// <summary>
    /// The datatype to assign the PlayMode Property
    /// </summary>
    public enum PlayMode
    {
        /// <summary>
        /// Replay the vector until playback is stopped.
        /// </summary>
        Loop,
        /// <summary>
        /// Replay the vector PlayCount times.
        /// </summary>
        Count,
    }
}

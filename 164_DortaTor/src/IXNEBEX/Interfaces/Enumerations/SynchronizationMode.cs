namespace DortaTor.IXNEBEX.Interfaces.Enumerations
{
    /// <summary>
    /// An enumeration to describe the current synchronization mode of the IXNEBEX controller
    /// </summary>
    public enum SynchronizationMode
    {
        /// <summary>
        /// The controller runs alone without synchronization.
        /// </summary>
        Single,
        /// <summary>
        /// The controller drives synchronization for others.
        /// </summary>
        Master,
        /// <summary>
        /// The controller follows a master's synchronization.
        /// </summary>
        Slave
    }
}

namespace DortaTor.Csa.Hardware.Enumerations
{
    /// <summary>
    /// Enumeration HardwareState
    /// </summary>
    public enum HardwareState
    {
        /// <summary>
        /// The unavailable
        /// </summary>
        Unavailable,
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// The uninitialised
        /// </summary>
        Uninitialised, // Has been reset and isn't "Working" but hasn't yet been initialised.
        /// <summary>
        /// The good
        /// </summary>
        Good,
        /// <summary>
        /// The check status
        /// </summary>
        CheckStatus, // Something failed but we're waiting to see if it was as the result of a back-to-back operation before trying to recover the hardware.
        /// <summary>
        /// The error
        /// </summary>
        Error // Failed but couldn't auto-recover.
    }
}

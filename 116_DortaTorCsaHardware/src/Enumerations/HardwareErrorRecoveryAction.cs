namespace DortaTor.Csa.Hardware.Enumerations
{
    /// <summary>
    /// Enumeration HardwareErrorRecoveryAction
    /// </summary>
    public enum HardwareErrorRecoveryAction
    {
        /// <summary>
        /// The fatal reset application
        /// </summary>
        FatalResetApplication,
        /// <summary>
        /// The fatal reset target hardware
        /// </summary>
        FatalResetTargetHardware,
        /// <summary>
        /// The warn retry operation
        /// </summary>
        WarnRetryOperation,
        /// <summary>
        /// The warn operation not supported
        /// </summary>
        WarnOperationNotSupported,
        /// <summary>
        /// The warn and proceed
        /// </summary>
        WarnAndProceed, // Just log and carry on
        // Actions named by the controller plug-ins (clock, USBi, Linduino, HSDAC, SDP).
        None,
        Retry,
        Reattach,
        Reset,
        PowerCycle,
        VerifyConnections,
        NoAutomaticRecovery,
        Warning,
        Critical
    }
}

namespace DortaTor.Csa.Hardware.Enumerations
{
    /// <summary>
    /// Enumeration ControllerOperationState
    /// </summary>
    public enum ControllerOperationState
    {
        /// <summary>
        /// The idle
        /// </summary>
        Idle,
        /// <summary>
        /// The working
        /// </summary>
        Working,
        /// <summary>
        /// The retrying
        /// </summary>
        Retrying,
        /// <summary>
        /// The error occurred
        /// </summary>
        ErrorOccurred,
        /// <summary>
        /// The canceled
        /// </summary>
        Canceled,
        /// <summary>
        /// The complete
        /// </summary>
        Complete,
        // Names that the IIO support uses for the same states.
        Ready = Idle,
        Busy = Working,
        Failed = ErrorOccurred,
        Successful = Complete,
        Ok = Complete
    }
}

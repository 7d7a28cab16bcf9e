namespace DortaTor.Csa.Hardware.Enumerations
{
    /// <summary>
    /// Enumeration HardwareUsage
    /// </summary>
    public enum HardwareUsage
    {
        /// <summary>
        /// The product evaluation
        /// </summary>
        ProductEvaluation,
        /// <summary>
        /// The system demonstration
        /// </summary>
        SystemDemonstration,
        /// <summary>
        /// The controller
        /// </summary>
        Controller,
        /// <summary>
        /// The interposer
        /// </summary>
        Interposer,
        /// <summary>
        /// The unknown
        /// </summary>
        Unknown, // For old pre-1.23 Headers.
        /// <summary>
        /// No usage given (the default of a board description)
        /// </summary>
        Unspecified,
        /// <summary>
        /// Only evaluated, never opened as a view
        /// </summary>
        EvaluationOnly
    }

    /// <summary>
    /// Enumeration HardwareVirtualState
    /// </summary>
    public enum HardwareVirtualState
    {
        /// <summary>
        /// The virtual
        /// </summary>
        Virtual,
        /// <summary>
        /// The hardware
        /// </summary>
        Hardware,
        /// <summary>
        /// The unavailable
        /// </summary>
        Unavailable
    }
}

namespace DortaTor.Csa.Evaluation.Capture.Enumerations
{
    /// <summary>
    /// Defines the current status of the capture device
    /// </summary>
    public enum CaptureStatus
    {
        /// <summary>
        /// The capture is configured for streaming mode
        /// </summary>
        Streaming,

        /// <summary>
        /// The capture is in progress
        /// </summary>
        InProgress,

        /// <summary>
        /// The capture has completed successfully
        /// </summary>
        Completed,

        /// <summary>
        /// The capture was stopped by the user
        /// </summary>
        Stopped,

        /// <summary>
        /// The capture has failed due to an error
        /// </summary>
        Failed,

        /// <summary>
        /// The capture status is not known
        /// </summary>
        Unknown,

        /// <summary>
        /// A stop has been requested and the capture is winding down
        /// </summary>
        Stopping,

        /// <summary>
        /// The capture is armed and waits for its trigger
        /// </summary>
        WaitingOnTrigger,
        Armed
    }
}

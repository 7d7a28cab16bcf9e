namespace Hardware.IIOSupport
{
    /// <summary>
    /// Defaults of the IIO handlers.
    /// </summary>
    public static class Definitions
    {
        /// <summary>
        /// The samples per channel that one capture buffer holds when the capture node names no
        /// "maxbuffersize".
        /// </summary>
        public const uint DefaultMaxCaptureBytes = 1024 * 1024;
    }
}

namespace DortaTor.Csa
{
    /// <summary>
    /// Specifies the action to perform when an exception occurs. This enumeration works in conjuction
    /// with the Exception class.
    /// </summary>
    public enum ExceptionAction
    {
        /// <summary>
        /// Throw rethrows only. LogAndThrow logs, then rethrows. LogAndContinue logs and goes on.
        /// </summary>
        Throw,
        LogAndThrow,
        LogAndContinue,

        /// <summary>
        /// The failure is swallowed without a trace line.
        /// </summary>
        Ignore,

        // The name the downloader and the application updater use for logging and going on.
        Log = LogAndContinue,

        // The name the IronPython runner uses when a temporary script cannot be deleted.
        LogWarning = LogAndContinue
    }
}

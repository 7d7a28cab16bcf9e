namespace DortaTor.Hermes
{
    /// <summary>
    /// Result of a send, a receive or a request; anything but success is an error.
    /// </summary>
    public enum ErpcStatus
    {
        kErpcStatus_Success = 0,
        kErpcStatus_InvalidArgument = 4,
        kErpcStatus_ExpectedReply = 7,
        kErpcStatus_BufferOverrun = 9,
        kErpcStatus_ReceiveFailed = 13,
        kErpcStatus_SendFailed = 14,
        kErpcStatus_ConnectionFailure = 18,
    }

    public static class ErpcStatusExtensions
    {
        /// <summary>
        /// Throws a HermesException naming the status unless it is success.
        /// </summary>
        public static void AssertSuccess(this ErpcStatus status)
        {
            if (status != ErpcStatus.kErpcStatus_Success)
            {
                throw new HermesException(HermesException.GetStatusMessage(status));
            }
        }
    }
}

using System;

namespace DortaTor.Hermes
{
    /// <summary>
    /// Exception class for critical Hermes errors.
    /// </summary>
    public class HermesException : Exception
    {
        /// <summary>
        /// Instantiates a new exception instance with the given message.
        /// </summary>
        /// <param name="message">Message explaining the exception.</param>
        internal HermesException(string message) : base(message) { }

        /// <summary>
        /// Instantiates a new exception instance with the given message and inner exception.
        /// </summary>
        /// <param name="message">Message explaining the exception.</param>
        /// <param name="innerException">The inner exception that caused this exception.</param>
        internal HermesException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Send and receive errors are built by appending one of the detail strings below to the
        /// matching header.
        /// </summary>
        internal static string SendExceptionMessageHeader => "Error during send operation: ";

        internal static string ReceiveExceptionMessageHeader => "Error during receive operation: ";

        internal static string TransportOpenExceptionMessage => "The transport connection is not open.";

        internal static string IOExceptionMessage => "An I/O exception occurred.";

        internal static string TimeoutExceptionMessage => "The operation timed out.";

        /// <summary>
        /// String.Format renders the status by its enum member name, or as a number when the value
        /// has no name.
        /// </summary>
        internal static string GetStatusMessage(ErpcStatus status) =>
            String.Format("A remote procedure call error occurred. Error value {0}", status);
    }
}

/*
 * Exception that carries the nonzero integer code returned by the server.
 */
namespace DortaTor.Peitho
{
    using System;
    using System.Globalization;

    public class ServerException : Exception
    {
        private const string DefaultMessage = "The server returned an error code of {0}.";

        /// <summary>
        /// Error code 5 gives "The server returned an error code of 5."; invariant culture keeps
        /// the number format independent of locale.
        /// </summary>
        public ServerException(int errorCode) :
            this(errorCode, string.Format(CultureInfo.InvariantCulture, DefaultMessage, errorCode))
        {

        }

        public ServerException(int errorCode, string message) :
            this(errorCode, message, null)
        {

        }

        public ServerException(int errorCode, string message, Exception innerException) : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}

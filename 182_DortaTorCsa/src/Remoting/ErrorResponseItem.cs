using System;
using DortaTor.Csa.Remoting.Loader;

namespace DortaTor.Csa.Remoting
{
    /// <summary>
    /// Represents an error response...
    /// </summary>
    public class ErrorResponseItem : IResponseItem
    {
        /// <summary>
        /// Initializes a new instance of a <see cref="ErrorResponseItem"/>.
        /// </summary>
        /// <param name="code">The remoting error code.</param>
        /// <param name="message">The remoting error message.</param>
        public ErrorResponseItem(RemotingErrorCode code, string message)
        {
            Code = code;
            Message = message;
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="ErrorResponseItem"/>.
        /// </summary>
        /// <param name="code">The remoting error code.</param>
        /// <param name="message">The remoting error message.</param>
        /// <param name="exception">A reference to an exception which should be used to build the inner errors.</param>
        public ErrorResponseItem(RemotingErrorCode code, string message, Exception exception)
            : this(code, message)
        {
            // Each level is built from the exception's InnerException, so the chain of causes
            // becomes a chain of InnerError items that all carry the outer code.
            InnerError = exception == null ? null : new ErrorResponseItem(code, exception.Message, exception.InnerException);
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="ErrorResponseItem"/>.
        /// </summary>
        /// <param name="code">The remoting error code.</param>
        /// <param name="exception">A reference to an exception which should be used to build the inner errors.</param>
        public ErrorResponseItem(RemotingErrorCode code, Exception exception)
            : this(code, exception.Message, exception.InnerException)
        {
        }

        /// <summary>
        /// Gets the Remoting Error Code.
        /// </summary>
        public RemotingErrorCode Code { get; private set; }

        /// <summary>
        /// Gets the message associated with this error response.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the inner error...a reference to building the inner error tree.
        /// </summary>
        public ErrorResponseItem InnerError { get; private set; }

        /// <summary>
        /// Builds the text of this error response including its inner errors.
        /// </summary>
        /// <returns>The error text.</returns>
        public string ToText()
        {
            // Causes follow on separate lines, each indented with a tab. Example: "ERROR> a", then
            // "\t> b".
            var value = "ERROR> " + Message;
            ErrorResponseItem error = InnerError;
            while (error != null)
            {
                value += "\r\n\t> " + error.Message;
                error = error.InnerError;
            }

            return value;
        }

        /// <summary>
        /// Joins this error with a overall response.
        /// </summary>
        /// <param name="response">The response to join with.</param>
        public void JoinResponse(RemotingResponse response)
        {
            response.Error = ToErrorResponseType();
        }

        private Loader.ErrorResponse ToErrorResponseType()
        {
            var error = new Loader.ErrorResponse();
            // The enum is written by name, or by number when it has no named value, using the
            // current culture.
            error.Code = StringExtensions.FormatCurrent("{0}", Code);
            error.Message = Message;
            if (InnerError != null)
            {
                // Recurses once per level, so the nesting of the response data follows the inner
                // error chain.
                error.Error = InnerError.ToErrorResponseType();
            }
            return error;
        }
    }
}

using System;

namespace DortaTor.EvalClient
{
    // Essentially a 'warning' exception to address version incompatibilities / backward compatibility. This does not mean
    // the client/server will not work. And this exception should NEVER be supressed or just logged. This is not a 'fatal'
    // exception, but one that should be made apparent to the user.
    public class ServerCompatibilityException : Exception
    {
        /// <summary>
        /// Tells callers whether the platform id or the version did not match.
        /// </summary>
        public enum Errors
        {
            PlatformId = 0,
            Version,
        }

        internal ServerCompatibilityException(Errors error) : this(error, string.Empty, null)
        { }

        internal ServerCompatibilityException(Errors error, String message) : this(error, message, null)
        { }

        internal ServerCompatibilityException(Errors error, String message, Exception innerException) : base(message, innerException)
        {
            this.Error = error;
        }

        public Errors Error { get; }
    }
}

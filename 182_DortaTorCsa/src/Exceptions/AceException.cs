namespace DortaTor.Csa.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>The root exception class for all Ace exceptions.</summary>
    [Serializable]
    public class AceException : Exception
    {
        /// <summary>Initializes a new instance of the AceException class.</summary>
        public AceException()
            : this(string.Empty, null)
        {
        }

        /// <summary>Initializes a new instance of the AceException class.</summary>
        /// <param name="message">The message describing this exception.</param>
        public AceException(string message)
            : this(message, null)
        {
        }

        /// <summary>Initializes a new instance of the AceException class.</summary>
        /// <param name="message">The message describing this exception.</param>
        /// <param name="innerException">The inner exception.</param>
        public AceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>Initializes a new instance of the AceException class.</summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Streaming context.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected AceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

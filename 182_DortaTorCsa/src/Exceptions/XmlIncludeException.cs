namespace DortaTor.Csa.Exceptions
{
    using System;

    /// <summary>
    /// XmlIncludeException exception.
    /// </summary>
    public class XmlIncludeException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XmlIncludeException" /> class.
        /// </summary>
        public XmlIncludeException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlIncludeException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public XmlIncludeException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlIncludeException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        public XmlIncludeException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}

using System;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Analysis
{
    /// <summary>
    /// Analysis ExceptionArgs
    /// </summary>
    [Serializable]
    public class ExpressionExceptionArgs : ExceptionArgs
    {
        private readonly string msg = "Data analysis expression error.";

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionExceptionArgs" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ExpressionExceptionArgs(string message)
        {
            // Details returns this message as given, null included.
            msg = message;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionExceptionArgs" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ExpressionExceptionArgs(string message, Exception innerException)
        {
            msg = message;
        }

        /// <summary>
        /// Gets the details.
        /// </summary>
        public override string Details
        {
            get
            {
                return msg;
            }
        }
    }
}

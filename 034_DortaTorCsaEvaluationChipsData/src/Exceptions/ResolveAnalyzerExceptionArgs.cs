namespace DortaTor.Csa.Evaluation.Chips.Data.Exceptions
{
    using System.Diagnostics.CodeAnalysis;
    using Csa.Exceptions;

    /// <summary>
    /// Defines ResolveAnalyzerExceptionArgs.
    /// </summary>
    [System.Serializable]
    public class ResolveAnalyzerExceptionArgs : ExceptionArgs
    {
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private readonly string message;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private readonly System.Exception innerException;
        /// <summary>
        /// Details returns only this field; each constructor sets it to the given message.
        /// </summary>
        private string msg = "Error occured when creating analyzer.";

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolveAnalyzerExceptionArgs"/>
        /// class with a specified error message.
        /// </summary>
        /// <param name="message">The message.</param>
        public ResolveAnalyzerExceptionArgs(string message)
            : base()
        {
            this.msg = message;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolveAnalyzerExceptionArgs"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ResolveAnalyzerExceptionArgs(string message, System.Exception innerException)
            : base()
        {
            // The two-argument constructor fills msg as well as the separate message field, so
            // Details returns the given text for exceptions created this way, including
            // every one raised by Throw.
            this.msg = message;
            this.message = message;
            this.innerException = innerException;
        }

        /// <summary>
        /// Gets the exception details.
        /// </summary>
        public override string Details
        {
            get
            {
                return this.msg;
            }
        }

        /// <summary>
        /// Throws the exception with the given message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <Exception cref="Exception">When an error occurs while processing.</Exception>
        public static void Throw(string message, System.Exception innerException)
        {
            // The arguments object is wrapped in the generic exception type, so callers catch
            // Exception<ResolveAnalyzerExceptionArgs> rather than this class.
            throw new Exception<ResolveAnalyzerExceptionArgs>(new ResolveAnalyzerExceptionArgs(message, innerException));
        }
    }
}

namespace DortaTor.Csa.Evaluation.Data.Analysis.Exceptions
{
    using System;
    using DortaTor.Csa.Evaluation.Data.Analysis.Enumerations;
    using DortaTor.Csa.Exceptions;

    /// <summary>
    /// Provides extension methods to <see cref="AnalysisError"/>.
    /// </summary>
    public static class AnalysisExceptionExtensions
    {
        /// <summary>
        /// Creates a <see cref="Exception"/> instance.
        /// </summary>
        /// <param name="error">The error code associated with the exception.</param>
        /// <param name="message">The message associated with the exception.</param>
        /// <param name="inner">The inner exception, if any.</param>
        /// <returns>The created <see cref="Exception"/>.</returns>
        public static Exception<AnalysisExceptionArgs> CreateException(this AnalysisError error, string message = "", System.Exception inner = null)
        {
            // The error code travels in the arguments, so handlers can branch on it rather than
            // parse the message.
            return new Exception<AnalysisExceptionArgs>(new AnalysisExceptionArgs(error), message, inner);
        }
    }
}

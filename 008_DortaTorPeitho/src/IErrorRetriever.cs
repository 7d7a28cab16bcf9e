namespace DortaTor.Peitho
{
    /// <summary>
    /// An interface that retrieves error codes
    /// </summary>
    public interface IErrorRetriever
    {
        /// <summary>
        /// Gets the correct ServerException to match a specific error code.
        /// </summary>
        /// <param name="errorCode">The error code to be handled</param>
        /// <returns>Custom ServerException that should be handled by IErrorHandler, or null if no error was given</returns>
        ServerException RetrieveException(int errorCode, ExecutionContextBase executionContext);
    }
}

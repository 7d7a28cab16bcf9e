namespace DortaTor.Peitho
{
    /// <summary>
    /// A class that will silently handle any returned errors
    /// </summary>
    public class EmptyErrorHandler : IErrorHandler
    {
        /// <summary>
        /// Discards the exception, so server error codes never reach the caller.
        /// </summary>
        public void HandleError(ServerException ex)
        {
        }
    }
}

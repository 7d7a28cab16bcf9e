namespace DortaTor.Peitho
{
    /// <summary>
    /// A class that creates ServerExceptions. This should be the default IErrorRetriever for a device.
    /// </summary>
    public sealed class ServerExceptionCreator : IErrorRetriever
    {
        /// <summary>
        /// Returns null for code 0, which the handlers treat as no error.
        /// </summary>
        public ServerException RetrieveException(int errorCode, ExecutionContextBase executionContext)
        {
            if (errorCode == 0)
            {
                return null;
            }
            else
            {
                return new ServerException(errorCode);
            }
        }
    }
}

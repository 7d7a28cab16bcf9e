namespace DortaTor.Peitho
{
    /// <summary>
    /// A class that throws errors returned by the device.
    /// Appropriate for use when developing a prototype, or small scale operation.
    /// </summary>
    public sealed class ServerExceptionThrower : IErrorHandler
    {
        /// <summary>
        /// A null argument is ignored; otherwise the exception is thrown on the calling thread.
        /// </summary>
        public void HandleError(ServerException ex)
        {
            if (ex != null)
            {
                throw ex;
            }
        }
    }
}

namespace DortaTor.Peitho
{
    using System.CodeDom.Compiler;

    /// <summary>
    /// An interface that may be implemented to handle errors from the device
    /// </summary>
    public interface IErrorHandler
    {
        /// <summary>
        /// A method that may be implemented to handle the ServerException that is returned by a device
        /// </summary>
        /// <param name="ex">The exception that should be handled</param>
        void HandleError(ServerException ex);
    }
}

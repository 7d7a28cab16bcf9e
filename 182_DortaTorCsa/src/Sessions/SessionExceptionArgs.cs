using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Sessions
{
    /// <summary>
    /// Represents exception concerning session.
    /// </summary>
    public sealed class SessionExceptionArgs : ExceptionArgs
    {
        /// <summary>
        /// Marker argument type for session-related exceptions; it carries no data of its own.
        /// </summary>
        public SessionExceptionArgs() { }
    }
}

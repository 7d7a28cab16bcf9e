using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.ThreadSafe
{
    /// <summary>
    /// Represents access exception details.
    /// </summary>
    [System.Serializable]
    public class AccessExceptionArgs : ExceptionArgs
    {
        /// <summary>
        /// Initializes a new instance
        /// with the desired access level.
        /// </summary>
        /// <param name="level">The desired - but denied - access level.</param>
        public AccessExceptionArgs(AccessLevel level)
        {
            // The level is stored so that catch handlers can see which level was refused.
            this.Level = level;
        }

        /// <summary>
        /// The denied access level.
        /// </summary>
        public AccessLevel Level { get; private set; }
    }
}

/*
 * Defines a serializable exception for hardware communication failures, so callers can catch these
 * apart from other exceptions. Each constructor passes its arguments unchanged to the matching
 * Exception constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DortaTor.IXNEBEX.Interfaces.Exceptions
{
    /// <summary>
    /// A specialized exception with respect to hardware communications to allow
    /// refinement of exception handling tricks.
    /// </summary>
    [Serializable]
    public class HardwareCommException : Exception
    {
        public HardwareCommException(string message)
            : base(message)
        {
        }

        public HardwareCommException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public HardwareCommException()
            : base()
        {
        }

        /// <summary>
        /// The runtime's formatter uses this constructor to rebuild the exception from
        /// SerializationInfo during deserialization. The attribute demands serialization-formatter
        /// permission from callers.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected HardwareCommException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}

/*
 * Exception type with the standard set of constructors. It is marked serializable, so it can be
 * serialized together with its message and inner exception.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Hardware.IIOSupport
{
    [Serializable]
    public class IioControllerNotFoundException : Exception
    {
        public IioControllerNotFoundException()
        {
        }

        public IioControllerNotFoundException(string message)
            : base(message)
        {
        }

        public IioControllerNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor; the base class restores the message and inner exception
        /// from the serialized data.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public IioControllerNotFoundException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}

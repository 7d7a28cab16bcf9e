/*
 * Exception that carries the identifier of the controller it concerns, readable through
 * ControllerId, alongside its message.
 */
using System;

namespace Hardware.IIOSupport
{
    public class IIOContextException : Exception
    {
        public IIOContextException(string id, string message) : base(message)
        {
            ControllerId = id;
        }

        public string ControllerId { get; private set; }
    }
}

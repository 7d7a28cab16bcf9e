/*
 * Declares an exception type with no members of its own; each of its three constructors passes its
 * arguments unchanged to the Exception base.
 */
using System;

namespace DortaTor.EvalClient
{
    public class ComponentCreationException : Exception
    {
        public ComponentCreationException() : base()
        {

        }

        public ComponentCreationException(string message) : base(message)
        {

        }

        public ComponentCreationException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}

using DortaTor.Csa.Exceptions;
using System;

namespace DortaTor.Csa.Hardware.Exceptions
{
    /// <summary>
    /// Represents Execution exceptions that can occur within the Hardware layers 
    /// Exception framework.
    /// </summary>
    [Serializable]
    public sealed class ProtocolExceptionArgs : ExceptionArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProtocolExceptionArgs()
            : base()
        {
        }
    }
}

using System;
using DortaTor.Csa.Remoting;

namespace DortaTor.Csa.Evaluation.Remoting
{
    /// <summary>
    /// A remote request that failed with a code the client is told.
    /// </summary>
    [Serializable]
    public class RemotingException : Exception
    {
        public RemotingException(RemotingErrorCode code, string message)
            : base(message)
        {
            this.Code = code;
        }

        public RemotingException(RemotingErrorCode code, string message, Exception innerException)
            : base(message, innerException)
        {
            this.Code = code;
        }

        public RemotingErrorCode Code { get; }
    }
}

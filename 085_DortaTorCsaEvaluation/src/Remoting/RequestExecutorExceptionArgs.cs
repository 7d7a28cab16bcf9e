using System;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation.Remoting
{
    /// <summary>
    /// A remoting client key that is already registered with the request executor.
    /// </summary>
    [Serializable]
    public class RequestExecutorExceptionArgs : ExceptionArgs
    {
        public RequestExecutorExceptionArgs(int clientKey)
        {
            this.ClientKey = clientKey;
        }

        public int ClientKey { get; }

        public override string Details => "Client " + this.ClientKey + " is already registered";

        public Exception<RequestExecutorExceptionArgs> CreateException() => new Exception<RequestExecutorExceptionArgs>(this, this.Details);
    }
}

/*
 * Serves the requests that arrive on one port by passing them, tagged with that port number, to
 * the request executor on the application's dispatcher thread. Both operations take the same lock,
 * so one instance handles only one request at a time.
 */
namespace DortaTor.Csa.Remoting.Servers
{
    using System;
    using DortaTor.Csa.Remoting.Contracts;
    using Exceptions;
    using System.ServiceModel;
    using Logging;
    using Utilities;

    /// <summary>
    /// WCF requires Single instance mode when a ServiceHost is built from a service object, as
    /// RemotingServerManager does.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class RemotingService : IRemotingService
    {
        private readonly IRequestExecutor executor;
        private readonly int portNumber;
        private readonly object lockObject = new object();

        #region Construction

        /// <summary>
        /// The port is checked to lie between 0 and 65535 and is then used as the client key on
        /// every executor call.
        /// </summary>
        internal RemotingService(int port, IRequestExecutor executor)
        {
            // validate
            ExceptionHelpers.AssertParameterInRange(port, 0, 65535, "port");
            ExceptionHelpers.AssertParameterNotNull(executor, "executor");

            // save it
            this.portNumber = port;
            this.executor = executor;
        }
        #endregion

        #region Public Methods
        public string ProcessRequest(string request)
        {
            lock (this.lockObject)
            {
                // Null outside a running WPF Application, and where WPF is not installed (Mono).
                var dispatcher = DispatcherUtility.ApplicationDispatcher;
                if (dispatcher != null)
                {
                    // Dispatcher.Invoke blocks until the executor returns on the dispatcher
                    // thread, and then passes its string back to the caller.
                    return (string)dispatcher.Invoke(new Func<int, string, string>(this.executor.ProcessRequest), this.portNumber, request);
                }

                // Without a dispatcher the request is never processed, and the caller receives an
                // empty string.
                return string.Empty;
            }
        }

        public string ProcessRequestWithXml(string request)
        {
            lock (this.lockObject)
            {
                var dispatcher = DispatcherUtility.ApplicationDispatcher;
                if (dispatcher != null)
                {
                    // Follows the same path, but calls the three-argument overload with forceXml
                    // set to true.
                    return (string)dispatcher.Invoke(new Func<int, string, bool, string>(this.executor.ProcessRequest), this.portNumber, request, true);
                }

                return string.Empty;
            }
        }
        #endregion
    }
}

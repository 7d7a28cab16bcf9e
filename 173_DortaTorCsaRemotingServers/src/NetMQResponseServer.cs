using System;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Utilities;
using NetMQ;
using NetMQ.Sockets;

namespace DortaTor.Csa.Remoting.Servers
{
    /// <summary>
    /// Represents a server associated with a particular TCP/IP port,
    /// capable of processing requests to allow remote applications to control
    /// a CSA.  This class is meant for internal use only by NetMQServerManager
    /// </summary>
    public sealed class NetMQResponseServer : IDisposable
    {
        #region Fields

        /// <summary>
        /// The NetMQ socket for this server
        /// </summary>
        private readonly ResponseSocket socket;

        /// <summary>
        /// The request executor for running remote requests
        /// </summary>
        private readonly IRequestExecutor executor;

        /// <summary>
        /// Object for locking access to shared resources
        /// </summary>
        private readonly object lockObject = new object();

        #endregion

        #region Constructor

        // Prevents instantiation of instances to anything but the NetMQ server manager.
        internal NetMQResponseServer(int port, ResponseSocket socket, IRequestExecutor executor)
        {
            ExceptionHelpers.AssertParameterInRange(port, 0, 65535, "port");
            ExceptionHelpers.AssertParameterNotNull(socket, "socket");
            ExceptionHelpers.AssertParameterNotNull(executor, "executor");

            PortNumber = port;

            this.executor = executor;
            this.executor.RegisterClient(PortNumber);

            this.socket = socket;
            this.socket.ReceiveReady += SocketReceiveReady;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the port number that this server corresponds to.
        /// </summary>
        public int PortNumber
        {
            get; private set;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Disposes this object and performs related cleanup
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region Event Handlers
        
        /// <summary>
        /// Event handler for the NetMQ socket, invoked whenever the socket receives a message.  This
        /// is the main entry point for all work the server needs to do.
        /// </summary>
        /// <param name="sender">The socket firing the event</param>
        /// <param name="e">Event args provided by NetMQ</param>
        private void SocketReceiveReady(object sender, NetMQSocketEventArgs e)
        {
            lock(lockObject)
            {
                string requestString;
                if (e.Socket.TryReceiveFrameString(out requestString))
                {
                    // Send the request and get the response on the main thread, as requests are not thread-safe
                    // due to the serial commmunications to the CSA core being non-thread-safe.
                    string responseString = string.Empty;
                    var dispatcher = DispatcherUtility.ApplicationDispatcher;
                    if (dispatcher != null)
                    {
                        responseString = (string)dispatcher.Invoke(
                            new Func<int, string, string>(executor.ProcessRequest), 
                            PortNumber,
                            requestString);                        
                    }

                    if (!e.Socket.TrySendFrame(responseString))
                    {
                        TraceLogger.WriteLine("Could not send response to remote client on port " + PortNumber);                        
                    }
                }
            }
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Disposes the class instance
        /// </summary>
        /// <param name="disposing">Whether disposal should happen immediately</param>
        private void Dispose(bool disposing)
        {
            lock(lockObject)
            {
                if (disposing && socket != null)
                {
                    socket.ReceiveReady -= SocketReceiveReady;
                }

                if (disposing && executor != null)
                {
                    executor.UnregisterClient(PortNumber);
                }
            }
        }

        #endregion
    }
}

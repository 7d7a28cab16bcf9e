using System;
using System.Threading;
using NetMQ;
using NetMQ.Sockets;

namespace DortaTor.Csa.Remoting.Clients
{
    /// <summary>
    /// Instance of a <see cref="RequestClient" /> that uses <see cref="NetMQ" /> for the underlying transport.
    /// </summary>
    internal sealed class NetMQRequestClient : RequestClient
    {
        private readonly string address;
        private readonly int socketPersistMillis;
        private readonly object syncObj = new object();

        private RequestSocket socket;

        /// <summary>
        /// A timer used to clean up the socket after a period of inactivity.
        /// </summary>
        private Timer socketCleanUp;

        /// <summary>
        /// Initializes an instance of <see cref="NetMQRequestClient" />.
        /// </summary>
        internal NetMQRequestClient(string address, int socketPersistMillis)
        {
            this.address = address;
            this.socketPersistMillis = socketPersistMillis;

            // Created idle; it is armed only after a request finishes and fires once to close the
            // socket.
            socketCleanUp = new Timer(
                o =>
                {
                    CloseSocket();
                },
                null,
                Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// The NetMQ server has one kind of request; the request text itself asks for XML output
        /// (/OUTPUT=XML), so <paramref name="forceXml"/> changes nothing on this transport.
        /// </summary>
        protected override string DoSendReceive(string request, bool forceXml)
        {
            // A request socket must strictly alternate send and receive, so calls and the timer's
            // close are serialized on this lock.
            lock(syncObj)
            {
                if(socket == null)
                {
                    // Create a new socket
                    socket = new RequestSocket(address);
                    // Zero linger drops unsent messages on close so disposal never blocks.
                    socket.Options.Linger = TimeSpan.FromMilliseconds(0);
                }
                else
                {
                    // We are using an existing socket, stop the clean up timer
                    socketCleanUp.Change(Timeout.Infinite, Timeout.Infinite);
                }

                bool completed = false;
                try
                {
                    // SendTimeout and ReceiveTimeout are in milliseconds.
                    if(!socket.TrySendFrame(TimeSpan.FromMilliseconds(SendTimeout), request))
                        throw new TimeoutException("Sending to server timed out.");

                    string response;
                    if(!socket.TryReceiveFrameString(TimeSpan.FromMilliseconds(ReceiveTimeout), out response))
                        throw new TimeoutException("Read from server timed out.");

                    completed = true;
                    return response;
                }
                finally
                {
                    // If a keep alive is set and the exchange completed, start the clean up countdown
                    // If not, close the socket
                    if(completed && socketPersistMillis != 0)
                        socketCleanUp.Change(socketPersistMillis, Timeout.Infinite);
                    else
                        CloseSocket();
                }
            }
        }

        /// <summary>
        /// Disposes of managed and unmanaged resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Call the base always to ensure proper termination of child classes
            base.Dispose(disposing);

            if(disposing)
            {
                // Close and dispose our socket
                CloseSocket();

                if(socketCleanUp != null)
                {
                    // Dispose the clean up timer
                    socketCleanUp.Dispose();
                    // Cleared so a second dispose skips the timer.
                    socketCleanUp = null;
                }
            }
        }

        private void CloseSocket()
        {
            // Takes the same lock as a send, so the timer cannot dispose a socket mid-request; the
            // lock is reentrant when called from the finally block.
            lock(syncObj)
            {
                if(socket != null)
                {
                    socket.Dispose();
                    socket = null;
                }
            }
        }
    }
}

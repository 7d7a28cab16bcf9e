using System;

namespace DortaTor.Csa.Remoting.Clients
{
    /// <summary>
    /// An implementation of <see cref="ClientManager" /> that uses the NetMQ Library.
    /// </summary>
    internal sealed class NetMQClientManager : ClientManager
    {
        private readonly int socketPersistMillis;

        /// <summary>
        /// Keeps each socket open for one second after a request, so closely spaced calls reuse the
        /// connection.
        /// </summary>
        public NetMQClientManager() : this(1000)
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="NetMQClientManager" />.
        /// </summary>
        /// <param name="socketPersistMillis">The amount in milliseconds to keep a socket open for reuse.</param>
        public NetMQClientManager(int socketPersistMillis)
        {
            this.socketPersistMillis = socketPersistMillis;
        }

        protected override RequestClient DoCreateRequestClient(int port, string host)
        {
            // A null, empty or blank-free host cannot form a valid tcp address; whitespace around
            // the host is trimmed below.
            if(string.IsNullOrEmpty(host))
                throw new ArgumentException("Host is required.", "host");

            // Port 0 passes this check; only values outside the 16-bit range are rejected.
            if(port < 0 || port > 65535)
                throw new ArgumentException("Port number is out of range.", "port");

            return new NetMQRequestClient(string.Format("tcp://{0}:{1}",
                    host.Trim(), port),
                socketPersistMillis);
        }

        protected override RequestClient DoCreateRequestClient(int port, string host, int connectionTimeout, int sendTimeout, int receiveTimeout)
        {
            if(connectionTimeout <= 0 || sendTimeout <= 0 || receiveTimeout <= 0)
                throw new ArgumentException("Timeouts must be greater than 0.");

            var client = DoCreateRequestClient(port, host);
            client.ConnectionTimeout = connectionTimeout;
            client.SendTimeout = sendTimeout;
            client.ReceiveTimeout = receiveTimeout;
            return client;
        }

        /// <summary>
        /// Manages releasing unmanaged resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                // Shuts down the shared NetMQ context, so sockets from any client of this process
                // stop working afterwards.
                NetMQ.NetMQConfig.Cleanup(true);
            }

            // Call the base class's Dispose() so it can clean it's own stuff
            base.Dispose(disposing);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;
using NetMQ;
using NetMQ.Sockets;

namespace DortaTor.Csa.Remoting.Servers
{
    /// <summary>
    /// Class that automatically manages the creation of TCP/IP listening ports based on class settings
    /// exposed by the remote control object.  This class will raise events whenever a connection is
    /// established or dropped to the client.
    /// </summary>
    public sealed class NetMQServerManager : IDisposable
    {
        #region Contants

        // URI scheme for consuming a NetMQ response socket
        private const string ResponseSocketUriScheme = "tcp://*:{0}";

        #endregion

        #region Fields

        // The NetMQ .NET poller responsible for managing the NetMQ responses servers
        private readonly NetMQPoller poller;

        // The request executor used for processing remote requests.
        private readonly IRequestExecutor executor;

        // The configuration controlling operation of this object.
        private readonly IRemotingServerConfiguration configuration;

        // Whether this class has been disposed.
        private bool disposed;

        // Object for locking access to shared resources
        private readonly object lockObject = new object();

        // Collection of response request clients active on this server
        private readonly List<NetMQResponseServer> responseServers = new List<NetMQResponseServer>();

        // Collection of active listening sockets.
        private readonly Dictionary<int, ResponseSocket> sockets = new Dictionary<int, ResponseSocket>();        

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="executor">The NetMQ executor used for request processing</param>
        /// <param name="configuration">The configuration object to use with this server</param>
        public NetMQServerManager(IRequestExecutor executor, IRemotingServerConfiguration configuration)
        {
            ExceptionHelpers.AssertParameterNotNull(executor, "executor");
            ExceptionHelpers.AssertParameterNotNull(configuration, "configuration");

            // Set fields
            this.executor = executor;
            this.configuration = configuration;

            // The NetMQ poller manages the listening ports for remote procedure calls from clients
            poller = new NetMQPoller();

            // Configure or reconfigure the ports based on the configuration object settings
            ConfigurePorts();

            // Monitor the configuration object to check for changes
            this.configuration.SettingsUpdated += ConfigurationSettingsUpdated;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes this object and performs related cleanup
        /// </summary>
        public void Dispose()
        {            
            Dispose(true);
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Disposes this object and performs related cleanup
        /// </summary>
        /// <param name="disposing">Indicates whether to dispose immediately or wait for the thread cleanup</param>
        private void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                // Stop the poller if it's running.
                if (poller.IsRunning)
                {
                    poller.Stop();
                }

                // Stop monitoring for config settings changes
                configuration.SettingsUpdated -= ConfigurationSettingsUpdated;

                // Dispose of all remote servers
                responseServers.ForEach(server => { server.Dispose(); });
                responseServers.Clear();

                // Close all existing sockets so that they stop receiving communications.
                sockets.ForEach(x => x.Value.Close());
                sockets.Select(x => x.Value).ToList().ForEach(x => x.Dispose());
                sockets.Clear();

                // Dispose the poller to ensure the server is not listening anymore
                poller.Dispose();

                disposed = true;
            }
        }

        // Configures TCP/IP listening ports based on the configuration object provided
        private void ConfigurePorts()
        {
            lock (lockObject)
            {
                // Only ports that are marked as enabled are used, and only while the server is enabled.
                var ports = configuration.Ports.Where(p => p.Enabled && configuration.ServerEnabled).ToList();
                
                // Remove ports that are inactive.
                var serversToDelete = responseServers.Where(s => !ports.Any(p => p.Number == s.PortNumber)).ToList();
                foreach (var server in serversToDelete)
                {
                    ResponseSocket socket;
                    if (sockets.TryGetValue(server.PortNumber, out socket))
                    {
                        poller.Remove(socket);
                        sockets.Remove(server.PortNumber);
                        socket.Close();
                        socket.Dispose();                        
                    }
                    responseServers.Remove(server);
                    server.Dispose();
                }
                
                // Start a listener on each enabled port that has none.
                var portsToCreate = ports.Where(p => !sockets.ContainsKey(p.Number)).ToList();
                foreach (var port in portsToCreate)
                {
                    ResponseSocket socket;
                    if (!sockets.TryGetValue(port.Number, out socket))
                    {
                        try
                        {
                            // Create massage queue and start it immediately.
                            socket = new ResponseSocket("@" + BindingString(port.Number));
                            responseServers.Add(new NetMQResponseServer(port.Number, socket, executor));
                            sockets.Add(port.Number, socket);
                            poller.Add(socket);
                            TraceLogger.WriteLine(string.Format("NetMQServerManager started remote control server on port number {0}", port.Number));
                        }
                        catch (NetMQException ex)
                        {
                            // If the port is already in use, that's a problem.
                            if (ex.InnerException is SocketException 
                                && ((SocketException) ex.InnerException).SocketErrorCode == SocketError.AddressAlreadyInUse)
                            {
                                TraceLogger.WriteLine(string.Format(
                                    "NetMQServerManager cannot use port number {0} because it's already in use", port.Number));
                            }
                            else
                            {
                                TraceLogger.WriteLine(string.Format(
                                    "Error creating listener port:\r\n{0}", ex));
                            }                            
                        }
                    }
                }

                // If there are any active listening ports, the poller should be running
                if (responseServers.Any() && !poller.IsRunning)
                {
                    poller.RunAsync();
                }
            }
        }

        // Returns the string format for binding messages to this server.
        private string BindingString(int portnumber)
        {
            return ResponseSocketUriScheme.FormatInvariant(portnumber);
        }

        // Event handler for when the configuration object for this server indicates its settings has changed.
        private void ConfigurationSettingsUpdated(object sender, EventArgs e)
        {
            ConfigurePorts();
        }

        #endregion
    }
}

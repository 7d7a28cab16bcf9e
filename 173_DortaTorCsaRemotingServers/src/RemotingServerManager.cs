/*
 * Keeps one WCF TCP service host running for each enabled port in the remoting configuration, and
 * keeps the request executor's registered clients in step with those hosts. The constructor builds
 * the first set of hosts and then subscribes to SettingsUpdated, so each later settings change
 * reconciles the running hosts against the configuration again. Reconciling runs under a lock. It
 * first closes and unregisters hosts whose port number is no longer wanted, then opens, stores and
 * registers a host for each new port number. Disposal unsubscribes, closes every host and
 * unregisters every port.
 */
namespace DortaTor.Csa.Remoting.Servers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Xml;
    using Exceptions;
    using Logging;
    using DortaTor.Csa.Remoting.Contracts;

    /// <summary>
    /// Implementation of a server manager which uses TCP WCF to serve requests on a specified port
    /// </summary>
    public sealed class RemotingServerManager : IDisposable
    {
        #region Private Members

        #region [Readonly]
        /// <summary>
        /// Gets RegisterClient and UnregisterClient calls keyed by port number, and is passed to
        /// each RemotingService, which uses it to process that port's requests.
        /// </summary>
        private readonly IRequestExecutor executor;
        private readonly IRemotingServerConfiguration configuration;
        #endregion

        #region Non Thread-Safe

        private bool disposed;
        /// <summary>
        /// Guards serviceHosts while ConfigurePorts runs, whether it is called from the constructor
        /// or from a SettingsUpdated event.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Maps each port number to its host. Every add is paired with RegisterClient and every
        /// remove with UnregisterClient, so the keys are also the port numbers registered with the
        /// executor.
        /// </summary>
        private readonly Dictionary<int, ServiceHost> serviceHosts = new Dictionary<int, ServiceHost>();

        #endregion

        #endregion

        #region Public

        #region Construction / Destruction
        public RemotingServerManager(IRequestExecutor executor, IRemotingServerConfiguration configuration)
        {
            // validate
            ExceptionHelpers.AssertParameterNotNull(executor, "executor");
            ExceptionHelpers.AssertParameterNotNull(configuration, "configuration");

            // enforce values
            this.executor = executor;
            this.configuration = configuration;

            // configure
            this.ConfigurePorts();
            // The subscription keeps this instance reachable from the configuration, so Dispose
            // must remove it.
            this.configuration.SettingsUpdated += this.ConfigurationSettingsUpdated;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #endregion

        #region Event Handlers
        void ConfigurationSettingsUpdated(object sender, EventArgs e)
        {
            this.ConfigurePorts();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Compares the current hosts with the wanted ports. For example, with hosts on 8000 and
        /// 8001 and a configuration that enables 8001 and 8002, port 8000 is closed and
        /// unregistered, 8001 is left running, and 8002 is opened and registered. If ServerEnabled
        /// is false, the filter yields no ports, so every existing host is removed.
        /// </summary>
        private void ConfigurePorts()
        {
            lock (this.lockObject)
            {
                // enumerate non-unique ports and stick with unique ones
                List<RemotingServerPort> ports = this.configuration.Ports.Where(p => p.Enabled && this.configuration.ServerEnabled).Distinct().ToList();

                // existing ports to be removed 
                foreach (int portNumber in this.serviceHosts.Keys.Where(k => !ports.Any(p => p.Number == k)).ToList())
                {
                    // get host
                    ServiceHost serviceHost = this.serviceHosts[portNumber];

                    // just in case the close won't take
                    if (serviceHost != null && serviceHost.State != CommunicationState.Closed && serviceHost.State != CommunicationState.Closing)
                    {
                        // Close can throw, for example when the host is Faulted. Abort then tears
                        // the host down without a graceful shutdown.
                        try
                        {
                            // host thread is shutdown when the app is shutdown
                            serviceHost.Close();
                        }
                        catch
                        {
                            serviceHost.Abort();
                        }
                    }

                    // remove it
                    this.serviceHosts.Remove(portNumber);
                    // The entry is removed and unregistered even if closing failed. The keys were
                    // copied with ToList, so removing entries here does not break the enumeration.
                    this.executor.UnregisterClient(portNumber);
                }

                // new ports to be added
                foreach (RemotingServerPort port in ports.Where(p => !this.serviceHosts.ContainsKey(p.Number)).ToList())
                {
                    // A failure while building or opening a host skips only this port. Because the
                    // port is never stored, the next settings update tries it again.
                    try
                    {
                        // create the service and the host
                        ServiceHost serviceHost = new ServiceHost(new RemotingService(port.Number, this.executor));

                        // add the remote control service host
                        NetTcpBinding tcpBinding = new NetTcpBinding { ReaderQuotas = new XmlDictionaryReaderQuotas { MaxStringContentLength = Int32.MaxValue } };

                        // add the endpoint
                        serviceHost.AddServiceEndpoint(typeof(IRemotingService), tcpBinding, string.Format("net.tcp://localhost:{0}", port.Number));

                        // open 
                        serviceHost.Open();

                        // add to the managed lists
                        this.serviceHosts.Add(port.Number, serviceHost);

                        // let the executor know we added a client
                        this.executor.RegisterClient(port.Number);

                        // log
                        TraceLogger.WriteLine(String.Format("Server manager started remote control server on port number {0}", port.Number));

                        continue;
                    }
                    catch (Exception error)
                    {
                        // The error is logged together with the port number, and the partly built
                        // host is dropped.
                        TraceLogger.WriteLine(String.Format("Error creating service host on port {0}: {1} {2}", port.Number, Environment.NewLine, error));
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on the first call with disposing true. The disposed flag turns later calls
        /// into no-ops.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && !this.disposed)
            {
                // unsub
                this.configuration.SettingsUpdated -= this.ConfigurationSettingsUpdated;

                // enumerate all existing servers
                this.serviceHosts.Values.ForEach(host =>
                {
                    // Uses the same close-then-abort pattern as reconfiguration, so one failing
                    // host does not stop the others from being shut down.
                    try
                    {
                        host.Close();
                    }
                    catch
                    {
                        host.Abort();
                    }
                });

                // unregister all clients
                this.serviceHosts.Keys.ForEach(port => this.executor.UnregisterClient(port));

                // clean up
                this.serviceHosts.Clear();

                // set it
                this.disposed = true;
            }
        }

        #endregion
    }
}

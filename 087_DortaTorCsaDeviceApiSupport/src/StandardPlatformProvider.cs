/*
 * Owns the lifetime of one platform client reached through a server resource provider.
 * DoRefreshPlatform builds it once: it looks up platform properties, lets a configured server
 * manager update and start the server, creates the platform, runs its initializer and picks an
 * updater, then publishes the wrapper through PlatformWrapper, which raises PlatformChanged.
 * Connect and Disconnect swap the client's transport between a real one and a null one without
 * rebuilding the platform. Because refreshing does nothing while a wrapper exists, DisposePlatform
 * must run before another platform can be built.
 */
using System;
using DortaTor.Csa.DeviceApiSupport;
using DortaTor.EvalClient;
using DortaTor.Csa.Validation;
using DortaTor.Hermes;
using DortaTor.Hermes.Transports;
using DortaTor.Peitho;
using DortaTor.Csa.Logging;
using DortaTor.Csa.DeviceApiSupport.Factories;
using DortaTor.Csa.DeviceApiSupport.ServerManagers;
using DortaTor.Csa.DeviceApiSupport.Resources;

namespace DortaTor.Csa.DeviceApiSupport
{
    ///<summary>
    /// Class that implements IPlatformProvider, for use when operating the platform over a device api connection
    ///</summary>
    public sealed class StandardPlatformProvider : IPlatformProvider
    {
        // Fields
        private const int DefaultTransportTimeout = 60000; // any requests to the platform will wait 60 seconds before aborting.
        private readonly PlatformProviderServices platformProviderServices;
        /// <summary>
        /// Supplies the platform ID, every transport this class creates, and the resource handed to
        /// server managers and wrappers.
        /// </summary>
        private readonly ServerResourceProviderBase serverResourceProvider;
        private readonly ValidationMessageProvider validationMessageProvider;
        /// <summary>
        /// Holds the single error message added by a failed Connect, so repeated failures do not
        /// stack duplicates; the next successful Connect removes it.
        /// </summary>
        private ValidationMessage connectErrorMessage;
        private IClientWrapper<BasePlatform> platformWrapper;
        /// <summary>
        /// Set during a refresh and cleared by DisposePlatform; it is the only object
        /// TryGetInterface can return.
        /// </summary>
        private IPlatformUpdater platformUpdater;
        /// <summary>
        /// Starts true and is cleared only after UpdateServer succeeds, so the server is updated at
        /// most once per provider, and a failed update is retried on the next refresh.
        /// </summary>
        private bool doUpdate = true;
        // Events
        public event EventHandler PlatformChanged;
        // Constructor(s)
        public StandardPlatformProvider(PlatformProviderServices platformProviderServices, ServerResourceProviderBase serverResourceProvider, ValidationMessageProvider validationMessageProvider)
        {
            platformProviderServices.AssertNotNull("platformProviderServices");
            serverResourceProvider.AssertNotNull("serverResourceProvider");
            validationMessageProvider.AssertNotNull("validationMessageProvider");
            this.platformProviderServices = platformProviderServices;
            this.serverResourceProvider = serverResourceProvider;
            this.validationMessageProvider = validationMessageProvider;
        }
        // Properties
        public bool IsConnected
        {
            get
            {
                // A missing wrapper, client or transport means disconnected; the null transport
                // that Disconnect installs also counts as disconnected, except in virtual mode,
                // where it counts as connected.
                if (this.PlatformWrapper?.Client?.Transport is null || 
                    (this.PlatformWrapper.Client.Transport is HermesNullTransport && !IsVirtualMode))
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// If true, the virtual version of the platform will be targeted instead of the actual hardware name.
        /// </summary>
        public bool IsVirtualMode { get; set; }
        /// <summary>
        /// If the platform provides a fallback board type field, this specifies the value that will be used for that Type property, when one is required.
        /// </summary>
        public string FallbackBoardType { get; set; }
        public IClientWrapper<BasePlatform> PlatformWrapper
        {
            get
            {
                return this.platformWrapper;
            }

            private set
            {
                // Reference comparison, so assigning the same wrapper again raises no event;
                // DisposePlatform setting null raises it once.
                if (this.platformWrapper != value)
                {
                    this.platformWrapper = value;
                    this.OnPlatformChanged(new EventArgs());
                }
            }
        }
        // Methods
        public void RefreshPlatform()
        {
            // Passing the current state keeps a connected platform connected, and closes a newly
            // built platform's transport again when nothing was connected before.
            this.DoRefreshPlatform(this.IsConnected); 
        }
        /// <summary>
        /// Connects to the current platform.
        /// </summary>
        public void Connect()
        {
            // In virtual mode a null transport already counts as connected, so this returns
            // without creating a real transport.
            if (this.IsConnected)
            {
                return;
            }

            try
            {
                // With no platform yet, the refresh builds one whose transport stays open;
                // otherwise only the existing client's transport is replaced.
                if (this.PlatformWrapper == null)
                {
                    // the refresh keeps the connection open, because the platform requires a connection during the refresh
                    this.DoRefreshPlatform(true);
                }
                else
                {
                    PlatformWrapper.Client.Transport = serverResourceProvider.CreateTransport();
                    // DefaultTransportTimeout is applied only on this reconnect path; the refresh
                    // path above does not set it.
                    PlatformWrapper.Client.Transport.Timeout = DefaultTransportTimeout;
                }
                if (connectErrorMessage != null)
                {
                    validationMessageProvider.RemoveMessage(connectErrorMessage);
                    connectErrorMessage = null;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported rather than thrown: only the first failure adds a message,
                // and every failure is written to the trace log.
                if (connectErrorMessage == null)
                {
                    connectErrorMessage = validationMessageProvider.AddMessage(this, String.Empty, ValidationMessageType.Error, 0, "Error reconnecting to platform. Please try again, or report issue. " + ex.Message);
                }
                TraceLogger.WriteLine("{0}", ex);
            }
        }
        /// <summary>
        /// Disconnects the current platform.
        /// </summary>
        public void Disconnect()
        {
            if (!IsConnected)
            {
                return;
            }

            // The old transport is disposed only if it implements IDisposable; the null transport
            // put in its place keeps Client.Transport non-null, so a later Connect takes the
            // reconnect path.
            PlatformWrapper.Client.Transport.RunIfType<IDisposable>(t => t.Dispose());
            PlatformWrapper.Client.Transport = new HermesNullTransport(new HermesClient(
                new HermesBufferManager(1024u, 1073741824u, 60)), 60);
        }
        /// <summary>
        /// Disposes of the current platform instance.
        /// </summary>
        public void DisposePlatform()
        {
            validationMessageProvider.ClearErrors(this); // remove any error messages, since a new client might cause new ones
            BasePlatform client = platformWrapper?.Client;
            if (client != null)
            {
                try
                {
                    // Clearing the wrapper raises PlatformChanged before the client is released;
                    // any exception from these steps, including from Release, is swallowed.
                    platformUpdater = null;
                    PlatformWrapper = null;
                    platformProviderServices.PlatformBuilder.Release(client);
                }
                catch
                {
                }
            }
        }
        public bool TryGetInterface<T>(out T target)
            where T : class
        {
            // Returns false whenever no updater was configured or the platform has been disposed.
            target = platformUpdater as T;
            return target != null;
        }
        private void DoRefreshPlatform(bool stayConnected)
        {
            // An existing platform is kept as is; building a new one requires DisposePlatform
            // first.
            if (PlatformWrapper != null)
            {
                return;
            }
            
            try
            {
                PlatformPropertiesManager ppManager = platformProviderServices.PlatformPropertiesManager;
                IServerManagerFactory managerFactory = platformProviderServices.ServerManagerFactory;

                BasePlatform platform = null;
                PlatformProperties properties;
                string platformClientId = serverResourceProvider.PlatformId;
                // TryGetValue leaves properties null for an unknown ID, which the type-based
                // lookup below relies on.
                if (platformProviderServices.PlatformPropertiesManager.TryGetPlatformProperties(platformClientId, out properties))
                {
                    string managerId = properties.Server.Manager;
                    if (!String.IsNullOrWhiteSpace(managerId))
                    {
                        // The manager is chosen by the ID named in the properties and receives
                        // this resource provider and those properties.
                        ServerManagerBase serverManager = managerFactory.GetById(managerId, serverResourceProvider, properties);
                        platform = TryCreateAndManagePlatform(serverManager, properties);
                    }
                }

                // The platform ID reaches the builder only in virtual mode; otherwise an empty ID
                // is passed.
                if (platform == null)
                {
                    // no platform was created through a server manager, create the platform directly
                    platform = CreatePlatform(IsVirtualMode ? platformClientId : String.Empty);
                }

                if (properties == null)
                {
                    // Falls back to matching the created platform's exact runtime type; properties
                    // may still be null, in which case initialization and updater lookup are
                    // skipped.
                    ppManager.TryGetPlatformProperties(platform.GetType(), out properties);
                }

                var wrapper = new ClientWrapper<BasePlatform>(platform, properties, serverResourceProvider);

                try
                {
                    // If initialization or updater lookup fails, the transport is disposed and the
                    // platform released before rethrowing, so no half-built platform stays
                    // connected.
                    TryInitializeClient(wrapper);
                    platformUpdater = GetPlatformUpdater(wrapper);
                }
                catch
                {
                    platform.Transport.RunIfType<IDisposable>(t => t.Dispose());
                    platformProviderServices.PlatformBuilder.Release(platform);
                    throw;
                }

                // Published only after full setup, which raises PlatformChanged.
                PlatformWrapper = wrapper;
            }
            catch (InvalidOperationException)
            {
                // InvalidOperationException passes through unchanged; any other exception is
                // wrapped in one with the same message, so callers see a single exception type.
                throw;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(ex.Message, ex);
            }
            finally
            {
                // Runs on success and failure alike; with stayConnected false and a platform now
                // connected, its transport is replaced by the null transport.
                if (!stayConnected && IsConnected)
                {
                    Disconnect();
                }
            }
        }
        private ExecutionContextBase CreateExecutionContext()
        {
            // Each context gets a fresh transport from the resource provider; for a serial
            // provider this opens the port.
            var ec = new Peitho.RootExecutionContext(serverResourceProvider.CreateTransport());
            ec.BufferManager = new HermesBufferManager(1024u, 1073741824u, 60);
            ec.ErrorHandler = new Peitho.ServerExceptionThrower();
            ec.Logger = new Peitho.EmptyLogger();
            return ec;
        }
        private BasePlatform TryCreateAndManagePlatform(ServerManagerBase serverManager, PlatformProperties properties)
        {
            BasePlatform platform = null;
            ValidationMessage message;

            if (doUpdate)
            {
                message = validationMessageProvider.AddMessage(this, String.Empty, ValidationMessageType.Information, 0, "Updating server.");
                try
                {
                    // doUpdate is cleared only if UpdateServer returns normally; the information
                    // message is removed either way.
                    serverManager.UpdateServer();
                    doUpdate = false;
                }
                finally
                {
                    validationMessageProvider.RemoveMessage(message);
                }
            }

            message = validationMessageProvider.AddMessage(this, String.Empty, ValidationMessageType.Information, 0, "Starting server.");
            try
            {
                serverManager.StartServer();
            }
            finally
            {
                validationMessageProvider.RemoveMessage(message);
            }

            return platform;
        }
        private BasePlatform CreatePlatform(string platformClientId)
        {
            ExecutionContextBase executionContext = null;
            BasePlatform platform = null;
            try
            {
                executionContext = CreateExecutionContext();
                platform = platformProviderServices.PlatformBuilder.CreatePlatform(platformClientId, executionContext);
                // The value is copied once at creation, so changing FallbackBoardType later does
                // not affect an existing platform.
                platform.FallbackBoardType = FallbackBoardType;
            }
            catch
            {
                // On failure the transport created for the execution context is disposed before
                // the exception is rethrown.
                if (executionContext != null)
                {
                    ((IDisposable)executionContext.Transport).Dispose();
                }
                throw;
            }
            return platform;
        }
        private void TryInitializeClient(IClientWrapper<object> clientWrapper)
        {
            PlatformProperties properties = clientWrapper.PlatformProperties;
            // Nothing happens without properties or with a blank Initializer ID; otherwise an
            // information message is shown while the initializer runs and removed even if it
            // throws.
            if (properties != null)
            {
                string id = properties.Initializer;
                if (!String.IsNullOrWhiteSpace(id))
                {
                    IClientInitializer initializer = platformProviderServices.ClientInitializerFactory.GetById(id);
                    ValidationMessage message = validationMessageProvider.AddMessage(this, String.Empty, ValidationMessageType.Information, 0, "Initializing platform.");
                    try
                    {
                        initializer.InitializeClient(clientWrapper);
                    }
                    finally
                    {
                        validationMessageProvider.RemoveMessage(message);
                    }
                }
            }
        }
        private IPlatformUpdater GetPlatformUpdater(IClientWrapper<object> clientWrapper)
        {
            IPlatformUpdater updater = null;
            PlatformProperties properties = clientWrapper.PlatformProperties;
            if (properties != null)
            {
                string id = properties.Updater;
                if (!String.IsNullOrWhiteSpace(id))
                {
                    // Null unless the properties name a non-blank Updater ID, which the updater
                    // factory resolves.
                    updater = platformProviderServices.PlatformUpdaterFactory.GetById(id);
                }
            }
            return updater;
        }
        /// <summary>
        /// Raises the PlatformChanged event.
        /// </summary>
        /// <param name="e"><see cref="EventArgs" /> instance containing event data.</param>
        private void OnPlatformChanged(EventArgs e)
        {
            e.Raise(this, ref this.PlatformChanged);
        }

    }
}

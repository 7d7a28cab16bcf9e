using DortaTor.Csa.DeviceApiSupport.Resources;

namespace DortaTor.Csa.DeviceApiSupport.ServerManagers
{
    ///<summary>
    /// Base class for starting and updating the server of a platform
    ///</summary>
    public abstract class ServerManagerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerManagerBase" /> class.
        /// </summary>
        /// <param name="serverResourceProvider">The server resource provider.</param>
        /// <param name="platformProperties">The platform properties.</param>
        protected ServerManagerBase(ServerResourceProviderBase serverResourceProvider, PlatformProperties platformProperties)
        {
            // Both arguments are required; derived managers can rely on the properties being
            // non-null.
            serverResourceProvider.AssertNotNull("serverResourceProvider");
            platformProperties.AssertNotNull("platformProperties");
            this.ServerResourceProvider = serverResourceProvider;
            this.PlatformProperties = platformProperties;
        }

        /// <summary>
        /// Gets the server resource provider.
        /// </summary>
        /// <value>The server resource provider.</value>
        public ServerResourceProviderBase ServerResourceProvider { get; }

        /// <summary>
        /// Gets the platform properties.
        /// </summary>
        /// <value>The platform properties.</value>
        public PlatformProperties PlatformProperties { get; }

        /// <summary>
        /// Starts the server.
        /// </summary>
        /// <returns><c>true</c> if successful, otherwise <c>false</c></returns>
        public abstract bool StartServer();
        /// <summary>
        /// Updates the server.
        /// </summary>
        public abstract void UpdateServer();
    }
}

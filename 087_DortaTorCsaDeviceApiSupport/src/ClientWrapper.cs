
/*
 * Holds a connected client together with the platform properties and server resource provider it
 * came with. All three values are fixed at construction and exposed through read-only properties.
 */
namespace DortaTor.Csa.DeviceApiSupport
{
    /// <summary>
    /// An object for bundling client information with a newly connected <see cref="TClient"/>
    /// </summary>
    /// <typeparam name="TClient">Connected client type</typeparam>
    public sealed class ClientWrapper<TClient> : IClientWrapper<TClient> where TClient : class
    {
        #region Constructors

        /// <summary>
        /// Client and serverResourceProvider are passed through AssertNotNull, but
        /// platformProperties is not, so PlatformProperties may be null and callers should allow
        /// for that.
        /// </summary>
        public ClientWrapper(TClient client, PlatformProperties platformProperties, Resources.ServerResourceProviderBase serverResourceProvider)
        {
            client.AssertNotNull(nameof(client));
            serverResourceProvider.AssertNotNull(nameof(serverResourceProvider));

            Client = client;
            PlatformProperties = platformProperties;
            ServerResourceProvider = serverResourceProvider;
        }

        #endregion

        #region Public Properties

        public TClient Client { get; }

        public PlatformProperties PlatformProperties { get; }

        public Resources.ServerResourceProviderBase ServerResourceProvider { get; }

        #endregion
    }
}

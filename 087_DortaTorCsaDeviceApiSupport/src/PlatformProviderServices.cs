/*
 * Groups the five services needed to build a platform provider, as DeviceApiControllerVirtualizer
 * does when it constructs a StandardPlatformProvider. Every service is checked with AssertNotNull,
 * is set once in the constructor and is exposed as a read-only property, so one instance can be
 * shared by every provider built from it.
 */
using DortaTor.Csa.DeviceApiSupport.Factories;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Factories;
using DortaTor.EvalClient;

namespace DortaTor.Csa.DeviceApiSupport
{
    /// <summary>
    /// A convenience structure for use when creating a platform provider
    /// </summary>
    public sealed class PlatformProviderServices
    {
        #region Public Properties

        public PlatformBuilder PlatformBuilder { get; }

        public PlatformPropertiesManager PlatformPropertiesManager { get; }

        public IServerManagerFactory ServerManagerFactory { get; }

        /// <summary>
        /// Produces IClientInitializer instances. EmptyClientInitializer is one implementation, and
        /// it does nothing to the client.
        /// </summary>
        public ITypeFactory<IClientInitializer> ClientInitializerFactory { get; }

        /// <summary>
        /// Produces IPlatformUpdater instances. EmptyPlatformUpdater is one implementation; it
        /// applies nothing and reports only its configured restart flag.
        /// </summary>
        public ITypeFactory<IPlatformUpdater> PlatformUpdaterFactory { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Each argument is passed to AssertNotNull before any property is assigned.
        /// </summary>
        public PlatformProviderServices(
            PlatformBuilder platformBuilder,
            PlatformPropertiesManager platformPropertiesManager,
            IServerManagerFactory serverManagerFactory,
            ITypeFactory<IClientInitializer> clientInitializerFactory,
            ITypeFactory<IPlatformUpdater> platformUpdaterFactory)
        {
            platformBuilder.AssertNotNull(nameof(platformBuilder));
            platformPropertiesManager.AssertNotNull(nameof(platformPropertiesManager));
            serverManagerFactory.AssertNotNull(nameof(serverManagerFactory));
            clientInitializerFactory.AssertNotNull(nameof(clientInitializerFactory));
            platformUpdaterFactory.AssertNotNull(nameof(platformUpdaterFactory));

            PlatformBuilder = platformBuilder;
            PlatformPropertiesManager = platformPropertiesManager;
            ServerManagerFactory = serverManagerFactory;
            ClientInitializerFactory = clientInitializerFactory;
            PlatformUpdaterFactory = platformUpdaterFactory;
        }

        #endregion
    }
}

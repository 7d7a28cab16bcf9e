/*
 * Wires device API support into a Castle Windsor container. For each of six factory services
 * (platform, board and device clients, server managers, client initializers and platform
 * updaters), Install registers a singleton extension point as the default implementation of the
 * service, then a typed factory under a fixed name. Each extension point gets that named factory
 * as its inner dependency, so callers asking for the service go through the extension point. The
 * remaining registrations add platform helpers, the API logger tool view, updater view models,
 * update transactions and one script recorder shared by two interfaces.
 */
using DortaTor.Csa.CastleSupport.Factories;
using DortaTor.Csa.DeviceApiSupport;
using DortaTor.Csa.DeviceApiSupport.Factories;
using DortaTor.Csa.DeviceApiSupport.UI;
using DortaTor.Csa.DeviceApiSupport.UI.Transactions;
using DortaTor.Csa.Evaluation.UI.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Hardware.UI.ViewModels;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.UI.Management;
using DortaTor.EvalClient;

using Castle.Facilities.TypedFactory;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace DortaTor.Csa.App.DeviceApiInstallers
{
    public sealed class DeviceApiSupportInstaller : IWindsorInstaller
    {
        /// <summary>
        /// Each name is used twice: as a typed factory's component name and as the key its
        /// extension point uses to reach that factory, so both uses must stay the same string.
        /// </summary>
        private const string PlatformFactoryId = "platformFactory";
        private const string BoardFactoryId = "boardFactory";
        private const string DeviceFactoryId = "deviceFactory";
        private const string ServerManagerFactoryId = "serverManagerFactory";
        private const string ClientInitializerFactoryId = "clientInitializerFactory";
        private const string PlatformUpdaterFactoryId = "platformUpdaterFactory";

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // One selector instance is shared by all six typed factories registered below.
            var selector = new TypedFactoryNamedComponentSelector();

            // Register Extension Points first, as they will be the default service for
            // their respective types (able to be overridden)
            RegisterExtensionPoint<IClientFactory<BasePlatform>, ClientExtensionPoint<BasePlatform>,
                PlatformPropertiesManager>(container, PlatformFactoryId);

            RegisterExtensionPoint<IClientFactory<BaseBoard>, ClientExtensionPoint<BaseBoard>,
                EmptyExtensionProcessor>(container, BoardFactoryId);

            RegisterExtensionPoint<IClientFactory<BaseDevice>, ClientExtensionPoint<BaseDevice>,
                EmptyExtensionProcessor>(container, DeviceFactoryId);

            // The server manager, client initializer and platform updater extension points take no
            // extension processor, so they use the two-argument overload.
            RegisterExtensionPoint<IServerManagerFactory, ServerManagerExtensionPoint>(container,
                ServerManagerFactoryId);

            RegisterExtensionPoint<ITypeFactory<IClientInitializer>, ClientInitializerExtensionPoint>(
                container, ClientInitializerFactoryId);

            RegisterExtensionPoint<ITypeFactory<IPlatformUpdater>, PlatformUpdaterExtensionPoint>(container,
                PlatformUpdaterFactoryId);

            // These names exist only after this point, but Windsor looks up the extension points'
            // named dependencies when a service is resolved, not at registration.
            RegisterFactory<IClientFactory<BasePlatform>>(container, PlatformFactoryId, selector);

            RegisterFactory<IClientFactory<BaseBoard>>(container, BoardFactoryId, selector);

            RegisterFactory<IClientFactory<BaseDevice>>(container, DeviceFactoryId, selector);

            RegisterFactory<IServerManagerFactory>(container, ServerManagerFactoryId, selector);

            RegisterFactory<ITypeFactory<IClientInitializer>>(container, ClientInitializerFactoryId, selector);

            RegisterFactory<ITypeFactory<IPlatformUpdater>>(container, PlatformUpdaterFactoryId, selector);

            // One singleton instance serves both types, and it is also the extension processor of
            // the platform extension point.
            container.Register(Component.For<PlatformPropertiesManager, IPlatformValidatorProvider>()
                .LifestyleSingleton());

            // No lifestyle is set, so Windsor's default applies; the board and device extension
            // points use this as their processor.
            container.Register(Component.For<EmptyExtensionProcessor>());

            container.Register(Component.For<PlatformBuilder>().LifestyleSingleton());

            container.Register(Component.For<PlatformMonitor>().LifestyleSingleton());

            container.Register(Component.For<PlatformProviderServices>().LifestyleSingleton());

            container.Register(Component.For<PlatformApiLoggerToolViewModel>().LifestyleSingleton());

            // The fixed name lets this view be told apart from other IToolView components.
            container.Register(Component.For<IToolView>()
                .ImplementedBy<PlatformApiLoggerToolView>()
                .Named("tool.platformapiloggertool")
                .LifestyleSingleton());

            // Transient, so every resolve yields a new view model.
            container.Register(Component.For<PlatformUpdaterViewModel, IPlatformUpdaterViewModel>()
                .Named("platformUpdaterViewModel")
                .LifestyleTransient());

            // Both transactions are named from their own type through ComponentName.
            container.Register(Component.For<UpdatePlatformTransaction>().Named(typeof(UpdatePlatformTransaction).ComponentName()),
                Component.For<AsyncUpdatePlatformTransaction>().Named(typeof(AsyncUpdatePlatformTransaction).ComponentName())
            );

            // One singleton instance answers for both recorder interfaces.
            container.Register(Component.For<IScriptRecorder, IDeviceScriptRecorder>()
                .ImplementedBy<DeviceApiScriptRecorder>().LifestyleSingleton());

        }

        /// <summary>
        /// Registers TImplementation as a singleton for both ExtensionPoint and TService, marked
        /// default only when TService is requested, so several extension points can share the
        /// ExtensionPoint service while each is the default for its own.
        /// </summary>
        private static void RegisterExtensionPoint<TService, TImplementation, TExtensionProcessor>(
            IWindsorContainer container,
            string wrappedFactoryName)
            where TImplementation : ExtensionPoint
            where TExtensionProcessor : IExtensionProcessor
        {
            // Pinning TService to the component named wrappedFactoryName is needed because the
            // extension point is itself the default TService; without it Windsor would try to
            // inject the extension point into itself. IExtensionProcessor is pinned to
            // TExtensionProcessor's component.
            container.Register(
                Component.For<ExtensionPoint, TService>()
                    .ImplementedBy<TImplementation>()
                    .DependsOn(Dependency.OnComponent(typeof(TService), wrappedFactoryName))
                    .DependsOn(Dependency.OnComponent(typeof(IExtensionProcessor), typeof(TExtensionProcessor)))
                    .LifestyleSingleton()
                    .IsDefault(t => t.Equals(typeof(TService)))
            );
        }

        /// <summary>
        /// Same registration as the overload above, but without any extension processor dependency.
        /// </summary>
        private static void RegisterExtensionPoint<TService, TImplementation>(IWindsorContainer container,
            string wrappedFactoryName)
            where TImplementation : ExtensionPoint
        {
            container.Register(
                Component.For<ExtensionPoint, TService>()
                    .ImplementedBy<TImplementation>()
                    .DependsOn(Dependency.OnComponent(typeof(TService), wrappedFactoryName))
                    .LifestyleSingleton()
                    .IsDefault(t => t.Equals(typeof(TService)))
            );
        }

        /// <summary>
        /// Registers TService as a Windsor typed factory under factoryName; calls on the generated
        /// factory pick components through the given selector.
        /// </summary>
        private static void RegisterFactory<TService>(IWindsorContainer container, string factoryName,
            ITypedFactoryComponentSelector selector)
            where TService : class
        {
            container.Register(
                Component.For<TService>()
                    .Named(factoryName)
                    .AsFactory(c => c.SelectedWith(selector))
            );
        }
    }
}

using System.Linq;

using Castle.Facilities.TypedFactory;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace DortaTor.EvalClient.Installers
{
    /// <summary>
    /// A component installer class for registering all DortaTor EVAL Client components into a Windsor container.
    /// </summary>
    public sealed class EvalClientComponentInstaller : IWindsorInstaller
    {
        readonly string directoryPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="EvalClientComponentInstaller"/> class with the default component directory.
        /// </summary>
        public EvalClientComponentInstaller() : this(HelperMembers.DefaultDirectoryPath) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvalClientComponentInstaller"/> class with a specific component directory.
        /// </summary>
        /// <param name="directoryPath">The path to the component directory.</param>
        public EvalClientComponentInstaller(string directoryPath)
        {
            directoryPath.AssertDirectoryFound();

            this.directoryPath = directoryPath;
        }

        /// <summary>
        /// Installs DortaTor EVAL Client components into a specific Windsor container.
        /// </summary>
        /// <param name="container">The Windsor container into which components are installed.</param>
        /// <param name="store">The configuration store, potentially containing configurations for components.</param>
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // Each service base type scans only libraries whose file names end in its own suffix,
            // so a plug-in must be named to match its kind to be found.
            RegisterClientComponents<BasePlatform>(container, "*.Platform.dll");
            RegisterClientComponents<BaseBoard>(container, "*.Board.dll");
            RegisterClientComponents<BaseDevice>(container, "*.Device.dll");

            // The facility may already exist when several installers share a container; adding it
            // twice would make Windsor throw.
            if (!container.Kernel.GetFacilities().Any(f => f is TypedFactoryFacility))
            {
                container.AddFacility<TypedFactoryFacility>();
            }

            // The interceptor must be registered as a component before the factories reference it
            // by type.
            container.Register(Component.For<ComponentFactoryInterceptor>());

            // One selector instance is shared by all three factories; it holds no state.
            var selector = new IdentifiedTypedFactoryComponentSelector();

            // Factories are singletons, but each component they create is transient, so every call
            // returns a new instance.
            container.Register(Component.For<IClientFactory<BasePlatform>>().Interceptors<ComponentFactoryInterceptor>()
                .AsFactory(c => c.SelectedWith(selector)).LifestyleSingleton());
            container.Register(Component.For<IClientFactory<BaseBoard>>().Interceptors<ComponentFactoryInterceptor>()
                .AsFactory(c => c.SelectedWith(selector)).LifestyleSingleton());
            container.Register(Component.For<IClientFactory<BaseDevice>>().Interceptors<ComponentFactoryInterceptor>()
                .AsFactory(c => c.SelectedWith(selector)).LifestyleSingleton());
        }

        void RegisterClientComponents<TService>(IWindsorContainer container, string mask)
        {
            var assemblyFilter = new AssemblyFilter(directoryPath, mask);

            // Components are registered under their base class as service, so a factory typed on
            // that base can resolve any implementation by name.
            container.Register(Classes.FromAssemblyInDirectory(assemblyFilter).BasedOn<TService>().WithService.Base()
                .Configure(ConfigureClientComponentName).LifestyleTransient());
        }

        /// <summary>
        /// The component name is the client type identifier, which is the key factory lookups by
        /// identifier use; two types with the same identifier would collide on registration.
        /// </summary>
        void ConfigureClientComponentName(ComponentRegistration registration)
        {
            var type = registration.Implementation;

            registration.Named(type.GetClientTypeId());
        }
    }
}

using System;
using System.Linq;
using DortaTor.Csa.CastleSupport.Factories;
using DortaTor.Csa.CastleSupport.Threadsafe;
using DortaTor.Csa.CastleSupport.Tracking;
using DortaTor.Csa.Factories;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.ModelBuilder.Inspectors;
using Castle.Windsor;

namespace DortaTor.Csa.CastleSupport
{
    /// <summary>
    /// Setup steps for a Windsor container; each returns the same container so calls can be
    /// chained.
    /// </summary>
    public static class ContainerExtensions
    {
        /// <summary>
        /// Updates existing windsor container configuration instance with TypeFactory components (as well as a custom selector), and removes the un-needed Castle auto generation 
        /// </summary>
        /// <param name="container">the current container</param>
        /// <returns>the container</returns>
        public static IWindsorContainer InitializeTypeFactory(this IWindsorContainer container)
        {
            // remove this inspector to stop Castle from auto-populating properties while creating components (in particular, TypedFactories). Relying on Castle's auto-resolution of properties can result in odd bugs 
            var propertiesInspector = container.Kernel.ComponentModelBuilder.Contributors.OfType<PropertiesDependenciesModelInspector>().SingleOrDefault();
            if (propertiesInspector != null)
            {
                container.Kernel.ComponentModelBuilder.RemoveContributor(propertiesInspector);
            }

            // the typed factory facility is required in order to load components that use the TypedFactory attribute
            if (!container.Kernel.GetFacilities().Any(f => f.GetType() == typeof(TypedFactoryFacility)))
            {
                // Added only when absent, since adding the facility a second time would fail; the
                // check keeps this method safe to call more than once.
                container.AddFacility<TypedFactoryFacility>();
            }
            // The factory components are registered only once, so a repeated call leaves the
            // earlier registration in place.
            var handlers = container.Kernel.GetHandlers(typeof(IGenericFactory));
            if (handlers == null || handlers.Length == 0)
            {
                // The interceptor must be registered as its own component so the factory can
                // reference it by type; the selector is exposed under both its class and the
                // selector interface.
                container.Register(Component.For<FactoryInterceptor>().ImplementedBy<FactoryInterceptor>(),
                    Component.For<IGenericFactory>().Interceptors<FactoryInterceptor>().AsFactory(c => c.SelectedWith<TypedFactoryNamedComponentSelector>()),
                    Component.For<TypedFactoryNamedComponentSelector, ITypedFactoryComponentSelector>());
            }

            return container;
        }

        /// <summary>
        /// Updates existing windsor container configuration instance with InstanceTracker components
        /// </summary>
        /// <param name="container">the current container</param>
        /// <returns>the container</returns>
        public static IWindsorContainer InitializeInstanceTracking(this IWindsorContainer container)
        {
            var handlers = container.Kernel.GetHandlers(typeof(InstanceTracker));
            if (handlers == null || handlers.Length == 0)
            {
                container.Register(Component.For<InstanceTracker>().LifestyleSingleton()
                                   );

                // Resolving right away creates the singleton now, so its constructor subscribes to
                // component creation before later components are built; without this, nothing is
                // tracked until the first explicit resolve.
                container.Resolve<InstanceTracker>();
            }

            return container;
        }

        /// <summary>
        /// Updates existing windsor container configuration instance with thread-safe configurations
        /// </summary>
        /// <param name="container">the current container</param>
        /// <returns>the container</returns>
        public static IWindsorContainer InitializeSafeConfigurables(this IWindsorContainer container)
        {
            // The contributor applies to component models built after this call, so components
            // registered earlier are not affected.
            container.Kernel.ComponentModelBuilder.AddContributor(new ConfigurableContributor());
            container.Register(Component.For<ConfigurableSelector>());
            container.Register(Component.For<SafeConfigurableInterceptor>());
            return container;
        }
    }
}

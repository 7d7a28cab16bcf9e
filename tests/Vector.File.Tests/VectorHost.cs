/*
 * Builds a Windsor container wired with the vector generator services, loads one plug-in from a
 * folder under bin/Plugins, then resolves the repository and manager and opens a session element
 * for the tests to use. All setup happens in the constructor in a fixed order: default
 * registrations, then the caller's registrations, then the plug-in load, then resolution.
 */
using System;
using System.IO;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Factories;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.VectorGenerator;
using DortaTor.Csa.VectorGenerator.Interfaces;
using DortaTor.Csa.VectorGenerator.Sessions;

namespace Vector.Tests
{
    /// <summary>
    /// The vector generator: the repository, manager, builder factory and subsystem registrations of the vector generator
    /// installer (it names WPF views), copied but for the subsystem, made anew for each request here; the session element
    /// made by the test; and one vector plug-in installed from its folder under bin/Plugins.
    /// </summary>
    internal sealed class VectorHost
    {
        public VectorHost(string pluginId, Action<IWindsorContainer> register = null)
        {
            var container = new WindsorContainer();
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            // The collection sub-resolver fills array and list dependencies from every registered
            // component of the element type; passing true lets such a dependency resolve to an
            // empty collection when none are registered.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            // IXmlCache and PluginXmlCache share one singleton, so the PluginXmlCache resolved for
            // the plug-in repository is the same cache that components depending on IXmlCache
            // receive; only the subsystem is transient, giving a new instance per resolve.
            container.Register(
                Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton(),
                Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>(),
                Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>(),
                Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>(),
                Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>(),
                Component.For<ObjectStore>().LifestyleSingleton(),
                Component.For<IVectorRepository, ExtensionPoint>().ImplementedBy<VectorRepository>().LifestyleSingleton(),
                Component.For<VectorGeneratorManager, IVectorGeneratorManager>().ImplementedBy<VectorGeneratorManager>().LifestyleSingleton(),
                Component.For<ITypeFactory<IVectorBuilder>>().AsFactory(x => x.SelectedWith<TypedFactoryNamedComponentSelector>()),
                Component.For<IVectorBuilderFactory>().ImplementedBy<VectorBuilderFactory>().LifestyleSingleton(),
                Component.For<VectorGeneratorSubSystem, IVectorGeneratorSystem>().ImplementedBy<VectorGeneratorSubSystem>().LifestyleTransient());
            // Runs after the defaults and before the plug-in load or any resolve, so a test can
            // add components the plug-in or session will need; null skips it.
            register?.Invoke(container);
            this.Container = container;
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            // Climbs five parent folders from the base directory, e.g. C:\r\a\b\c\d\e\ becomes
            // C:\r\bin\Plugins\<pluginId>; GetFullPath collapses the ".." segments so the error
            // message shows a plain path.
            var folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "bin", "Plugins", pluginId));
            // A null result means the load failed, and throwing here stops the test at setup
            // instead of later at resolve time.
            if (repository.LoadPlugin(new PluginFolderInfo(folder)) == null)
            {
                throw new InvalidOperationException("Plug-in " + pluginId + " did not load from " + folder);
            }

            this.Repository = container.Resolve<IVectorRepository>();
            this.Manager = container.Resolve<VectorGeneratorManager>();
            this.Session = new VectorGeneratorSessionElement("VectorGenerator", 4, this.Manager, container.Resolve<IGenericFactory>());
            // Opened before returning, so Add can be called on a new host.
            this.Session.Open();
        }

        public IWindsorContainer Container { get; }

        public IVectorRepository Repository { get; }

        public VectorGeneratorManager Manager { get; }

        public VectorGeneratorSessionElement Session { get; }

        /// <summary>
        /// Adds a vector of a type to the open vector generator, as its screen does.
        /// </summary>
        public IVectorBuilder Add(string vectorTypeId, string name) => this.Manager.VectorGenerator.LoadVectorBuilder(vectorTypeId, name);
    }
}

using System;
using System.Linq;
using Castle.Windsor;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Sessions;
using System.Reflection;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.CastleSupport;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.MicroKernel.Resolvers;
using System.IO;
using Castle.Windsor.Installer;
using Castle.Facilities.Startable;
using Castle.MicroKernel.ModelBuilder.Inspectors;


namespace DortaTor.Csa.Evaluation.PartialClassGenerator
{
    /// <summary>
    /// Owns the Windsor container; disposing it releases every component the container created.
    /// </summary>
    public sealed class Registrar : IDisposable
    {
        #region Fields

        WindsorContainer container = new WindsorContainer ();
    
        #endregion

        #region IDisposable methods

        public void Dispose ()
        {
            if (container != null)
            {
                container.Dispose ();
                // Cleared so a second Dispose call does nothing.
                container = null;
            }
        }

        #endregion

        #region Accessible methods

        internal void RegisterComponents ()
        {
            try
            {
                // Uses the entry assembly, so plug-in installers are searched next to the running
                // executable, not next to this library.
                Assembly pluginsLoader = Assembly.GetEntryAssembly ();

                string exeFolder = Path.GetDirectoryName (pluginsLoader.Location);
                // Published for the current process only, so configuration read later can refer to
                // the executable folder through EXEDIR.
                Environment.SetEnvironmentVariable ("EXEDIR", exeFolder, EnvironmentVariableTarget.Process);

                // Register parts of the core
                RegisterCoreComponents ();

                // One singleton serves both the docking adapter and the session workspace manager,
                // so both services get the same instance.
                container.Register(Component.For<UI.Management.IDockingAdapter, ISessionWorkspaceManager>().ImplementedBy<DummyDockingAdapter>().LifeStyle.Singleton);

                // Register the server configuration object
                container.Register (Component.For<ISettingsProvider, IRemotingServerConfiguration> ().ImplementedBy<RemotingServerConfiguration> ().LifestyleSingleton ());

                // Install the installers.
                TraceLogger.WriteLine (" - Installing from installers");
                // Instruct Windsor to install all of the installers found in the installer assemblies of the executable folder
                container.Install (FromAssembly.
                    InDirectory (
                    new AssemblyFilter (exeFolder, "*.*Installers.dll")));

                TraceLogger.WriteLine (" - Installing plug-in processing components");
                // Register the plugins cache; always singleton
                container.Register (Component.For<PluginXmlCache> ().LifestyleSingleton ());

                
                // Register the plugin factory base type; we need to use a concrete type
                container.Register (Component.For<PluginFactoryBase> ().ImplementedBy<NugetPackagePluginFactory> ());

                // The plug-in repository reads the plug-in folders through the package folder reader, as in the program's core
                container.Register (Component.For<INugetPluginFolderInfoFactory> ().ImplementedBy<PackageManagement.Plugins.NugetPluginFolderInfoFactory> ());

                // Register a default extension point manager
                container.Register (Component.For<ExtensionPointManager> ().ImplementedBy<WindsorExtensionPointManager> ());

                // Register the composite extension loader
                container.Register (Component.For<CompositeExtensionLoader, ILazyComponentLoader> ().ImplementedBy<CompositeExtensionLoader> ());

                // Register the plugin repository as a startable singleton
                container.Register (
                    Component.For<PluginRepository> ().LifestyleSingleton ().Start()); 
                
            }
            catch (Exception exception)
            {
                // Logs the full exception before rethrowing, so a failed registration is recorded
                // even if the caller handles it.
                TraceLogger.WriteLine (string.Format ("Error registering components:\r\n{0}", exception));
                throw;
            }
        }

        /// <summary>
        /// Throws if RegisterComponents has not registered T, or after Dispose.
        /// </summary>
        internal T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        #endregion



        #region Implementation methods

        void RegisterCoreComponents ()
        {
            // Display trace information
            TraceLogger.WriteLine ("Registering components");

            // Initialize the default Castle factory
            TraceLogger.WriteLine (" - Initializing factories");
            // Runs before any facility or component is added, so later registrations can use the
            // type factory.
            container.InitializeTypeFactory ();

            // Add facilities
            TraceLogger.WriteLine (" - Adding facilities");
            // DeferredStart holds startable components back until registration is done, so
            // PluginRepository below starts only when its dependencies can be resolved.
            container.AddFacility<StartableFacility> ((f) => f.DeferredStart ());

            // Add custom resolvers
            TraceLogger.WriteLine (" - Adding resolvers");
            // Lets the container inject arrays and collections of every registered implementation;
            // true also allows the collection to be empty when nothing is registered.
            container.Kernel.Resolver.AddSubResolver (new CollectionResolver (container.Kernel, true));
        }

        #endregion
    }
}

/*
 * Builds and owns the Castle Windsor container for the WPF application. Initialize logs each step,
 * publishes the executable's directory as EXEDIR, creates the container and applies extension
 * setup. It then adds deferred starting and collection resolution, and runs installers from three
 * sources in a fixed order. Resolve hands out components from that container, so Initialize must
 * run first, and Dispose releases the container once.
 */
using System;
using System.Reflection;
using DortaTor.Csa.Logging;
using Castle.Facilities.Startable;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using System.IO;
using DortaTor.Csa.CastleSupport;

namespace DortaTor.Csa.App.Wpf
{
    /// <summary>
    /// bootstrapper for the IOC container and related initializations.
    /// </summary>
    public sealed class ApplicationBootstrapper : IDisposable
    {
        #region Private Members

        /// <summary>
        /// Container.
        /// </summary>
        private WindsorContainer container;

        /// <summary>
        /// Disposed.
        /// </summary>
        private bool disposed;
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            TraceLogger.WriteLine("Bootstrapper is initializing.");

            // Taken from the entry assembly's location, this one directory is both published as
            // EXEDIR and scanned below for installer assemblies.
            var exeDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            Environment.SetEnvironmentVariable("EXEDIR", exeDir);

            TraceLogger.WriteLine("Creating IOC container.");

            container = new WindsorContainer();

            TraceLogger.WriteLine("Initializing factories, method logging and instance tracking.");

            container
                .InitializeTypeFactory()
                .InitializeMethodLogging()
                .InitializeInstanceTracking()
                .InitializeSafeConfigurables();

            TraceLogger.WriteLine("Adding facilities.");

            // With deferred start, startable components are started once the running install
            // finishes, so dependencies registered later in the same install are available.
            container.AddFacility<StartableFacility>(f => f.DeferredStart());

            TraceLogger.WriteLine("Adding resolvers.");

            // Passing true lets a dependency on an array or list of a service receive every
            // registered implementation, or an empty collection when none exist.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));

            TraceLogger.WriteLine("Installing from Rad assembly.");
            container.Install(Installer.FromAssembly.Named("DortaTor.Csa.UI.Rad")); // Intentionally hard-coded.

            TraceLogger.WriteLine("Installing from intstallers.");
            // The pattern matches names such as "Foo.Installers.dll", which need a dot somewhere
            // before "Installers.dll".
            container.Install(Installer.FromAssembly.InDirectory(new AssemblyFilter(exeDir, "*.*Installers.dll")));

            TraceLogger.WriteLine("Installing from main application assemblies.");
            container.Install(Installer.FromAssembly.This()); // Should be last.
        }

        /// <summary>
        /// Resolves the container object of the specified type.
        /// </summary>
        /// <typeparam name="T">Requested container object.</typeparam>
        public T Resolve<T>()
        {
            // container is null before Initialize and after Dispose, so calling this then fails.
            return container.Resolve<T>();
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    if (disposing && container != null)
                    {
                        container.Dispose();
                    }
                }
                finally
                {
                    // Being in finally, the instance counts as disposed even if container.Dispose
                    // throws, and a second call does nothing.
                    container = null;
                    disposed = true;
                }
            }
        }
        #endregion
    }
}

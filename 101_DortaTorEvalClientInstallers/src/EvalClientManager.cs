using System;
using System.Reflection;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Castle.Windsor.Installer;

namespace DortaTor.EvalClient.Installers
{
    /// <summary>
    /// A class that surfaces the ability to initialize the EVAL Client for use within host applications.  To do so,
    /// the EVAL Client makes use of an Inversion of Control bootstrapper.  This class encapsulates that bootstrapper.
    /// </summary>
    public sealed class EvalClientManager : IDisposable
    {
        IWindsorContainer container;

        static EvalClientManager()
        {
            // Created eagerly by the static constructor, so Instance is never null once the type
            // is touched.
            Instance = new EvalClientManager();
        }

        EvalClientManager() { }

        /// <summary>
        /// Initializes the EVAL Client with configuration information that includes the default directory to locate EVAL Client components.
        /// </summary>
        public void Initialize()
        {
            Initialize(HelperMembers.DefaultDirectoryPath, null);
        }

        /// <summary>
        /// Initializes the EVAL Client with configuration information that includes the specified directory in which to locate EVAL Client components.
        /// </summary>
        /// <param name="directoryPath">The directory in which EVAL Client components can be found.</param>
        public void Initialize(string directoryPath)
        {
            Initialize(directoryPath, null);
        }

        /// <summary>
        /// Initializes the EVAL Client with configuration information that includes the specified assembly as a set of components to be installed.
        /// </summary>
        /// <param name="assembly">The assembly that contains Inversion of Control components to be installed.</param>
        public void Initialize(Assembly assembly)
        {
            Initialize(HelperMembers.DefaultDirectoryPath, assembly);
        }

        /// <summary>
        /// Initializes the EVAL Client with configuration information that includes the specified directory in which to locate EVAL Client components, and specified assembly as a set of components to be installed.
        /// </summary>
        /// <param name="directoryPath">The directory in which EVAL Client components can be found.</param>
        /// <param name="assembly">The assembly that contains Inversion of Control components to be installed.</param>
        public void Initialize(string directoryPath, Assembly assembly)
        {
            // Initialization happens only once; later calls with any arguments are ignored while
            // PlatformBuilder is set.
            if (PlatformBuilder == null)
            {
                // Checked before the container is created, so an invalid path leaves the manager
                // uninitialized and a retry is possible.
                directoryPath.AssertDirectoryFound();

                if (container != null)
                    container.Dispose();
                container = new WindsorContainer();

                container.Register(Component.For<PlatformBuilder>().LifestyleSingleton());
                // A null assembly falls back to this library, so its own installers are discovered
                // and run.
                container.Install(FromAssembly.Instance(assembly ?? Assembly.GetExecutingAssembly(), new EvalClientInstallerFactory(directoryPath)));

                // Setting PlatformBuilder last marks initialization complete; if installation
                // throws it stays null.
                this.PlatformBuilder = container.Resolve<PlatformBuilder>();
            }
        }

        /// <summary>
        /// Gets the singleton instance of the Eval Client Manager class.
        /// </summary>
        public static EvalClientManager Instance { get; private set; }

        /// <summary>
        /// Gets the platform builder object used to discover supported platforms and build Eval Client component IDs.
        /// </summary>
        public PlatformBuilder PlatformBuilder { get; private set; }

        /// <summary>
        /// Disposes the component container containing all EVAL Client components.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        void Dispose(bool disposing)
        {
            // Disposing twice is harmless because the container is cleared after the first call;
            // PlatformBuilder is not cleared, so Initialize will not rebuild afterwards.
            if (disposing && container != null)
            {
                container.Dispose();
                container = null;
            }
        }
    }
}

/*
 * Finds installer assemblies in the executable folder, checks their signatures against a set of
 * allowed public keys, and installs the accepted ones into a Castle Windsor container that is
 * built lazily on the first Resolve. Until then, Register and RegisterSingleton calls are queued
 * in a private installer that runs after the discovered and additional installers; afterwards they
 * go straight to the container. Assemblies that fail the check are held aside and reported through
 * HasSigningIssues until RegisterUnverifiedComponents accepts them. One lock object guards the
 * installer lists and the initialized flag.
 */
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.PackageManagement.Plugins;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Security;
using Castle.Facilities.Startable;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Installer = Castle.Windsor.Installer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.App.Installers.Ace
{

    public class AceCore : IDisposable
    {

        /// <summary>
        /// Passes an empty key set, so no signature is ever checked for instances built this way.
        /// </summary>
        public AceCore() : this(Enumerable.Empty<string>(), new IWindsorInstaller[] { }) { }

        public AceCore(params IWindsorInstaller[] additionalInstallers) : this(Enumerable.Empty<string>(), additionalInstallers)
        { }

        private readonly string exedir;
        /// <summary>
        /// Case-insensitive, so public keys match whatever letter case the certificate reports.
        /// </summary>
        private readonly HashSet<string> allowedPublicKeys;
        private readonly object lockObject = new object();
        /// <summary>
        /// Grows for the object's lifetime; after initialization only the entries added since the
        /// last install are passed to the container.
        /// </summary>
        private readonly List<IWindsorInstaller> installers = new List<IWindsorInstaller>();
        private List<string> unsafeInstallers = new List<string>();
        private bool initialized;
        private IWindsorContainer container = new WindsorContainer();
        private IGenericFactory factory;
        private DeferredRegistrationInstaller deferredRegistrationInstaller = new DeferredRegistrationInstaller();
        private IWindsorInstaller[] additionalInstallers;
        private List<string> verifiedInstallers = new List<string>();
        /// <summary>
        /// Full paths found once at construction; the folder is never rescanned, and paths are
        /// removed once their installers have been installed.
        /// </summary>
        private List<string> dlls;

        public AceCore(IEnumerable<string> allowedPublicKeys, params IWindsorInstaller[] additionalInstallers)
        {
            allowedPublicKeys.AssertNotNull(nameof(allowedPublicKeys));
            this.allowedPublicKeys = new HashSet<string>(allowedPublicKeys, StringComparer.InvariantCultureIgnoreCase);
            exedir = ApplicationDataPathSettings.ExecutableFolderPath;
            // Matches one UI assembly, every assembly whose name fits the installers pattern, and
            // one vector generator UI assembly, concatenated in that order.
            dlls = Directory.GetFiles(exedir, "DortaTor.Csa.UI.Rad.dll").Concat(Directory.GetFiles(exedir, "DortaTor.Csa.App.*installers.dll")).Concat(Directory.GetFiles(exedir, "DortaTor.Csa.VectorGenerator.UI.dll")).ToList();
            this.additionalInstallers = additionalInstallers;
            ValidateInstallers();
        }

        public bool HasSigningIssues
        {
            get
            {
                // True while at least one found assembly failed the signature check and has not
                // yet been accepted.
                return unsafeInstallers.AsLocked(lockObject).Any();
            }
        }

        public void ValidateInstallers()
        {
            lock (lockObject)
            {
                // Rejected assemblies stay in dlls without being added to verifiedInstallers, so
                // each later call checks them again.
                var inputs = dlls.Where(d => !verifiedInstallers.Contains(d));
                if (inputs.Any())
                {
                    // Cleared because every still-unverified assembly is checked again below and
                    // re-added if it still fails.
                    unsafeInstallers.Clear();
                    // Example: with 3 installers queued and 2 more passing, Skip(3) installs just
                    // the 2 new ones into an initialized container.
                    int alreadyQueued = installers.Count;
                    foreach (var dll in inputs)
                    {
                        string installer = Path.GetFileName(dll);
                        // Signatures are checked in every build but Debug, with at least one allowed
                        // key and no debugger attached; otherwise every DLL found is accepted.
                        // With an empty key set, as the shorter constructors pass, nothing is ever
                        // checked.
                        if (RuntimeEnvironment.Build != BuildConfiguration.Debug && allowedPublicKeys.Any() && !Debugger.IsAttached)
                        {
                            CertificateInfo ci = new CertificateInfo(dll);
                            if (!ci.IsSigned || !allowedPublicKeys.Contains(ci.PublicKey))
                            {
                                TraceLogger.WriteLine("Assembly " + installer + " cannot be authenticated." + Environment.NewLine + String.Join(Environment.NewLine, ci.SigningIssues));
                                unsafeInstallers.Add(installer);
                                continue;
                            }
                        }
                        verifiedInstallers.Add(dll);
                        // The filter scopes the scan to exedir and to this one file name.
                        installers.Add(Installer.FromAssembly.InDirectory(new AssemblyFilter(exedir, installer)));
                    }
                    // Before initialization, new installers simply wait in the list for Initialize
                    // to install them.
                    if (initialized && installers.Count > alreadyQueued)
                    {
                        RegisterComponents(installers.Skip(alreadyQueued).ToList());
                    }
                }
            }
        }

        public void RegisterUnverifiedComponents()
        {
            lock (lockObject)
            {
                if (HasSigningIssues)
                {
                    // This query is lazy over unsafeInstallers, so it must be enumerated before
                    // the Clear below.
                    var register = unsafeInstallers.Select(i => Installer.FromAssembly.InDirectory(new AssemblyFilter(exedir, i)));
                    // Marks the accepted assemblies verified so a later ValidateInstallers skips
                    // them and RegisterComponents drops them from dlls.
                    verifiedInstallers.AddRange(unsafeInstallers.Select(i => Path.Combine(exedir, i)));
                    if (initialized)
                    {
                        RegisterComponents(register);
                    }
                    else
                    {
                        // AddRange enumerates the query now, before the list is cleared.
                        installers.AddRange(register);
                    }
                    // Safe to clear only here, because both branches above have already enumerated
                    // the lazy query.
                    unsafeInstallers.Clear();
                }
            }
        }

        public void Register<T>(params Type[] forTypes)
        {
            Register<T>(false, forTypes);
        }

        public void RegisterSingleton<T>(params Type[] forTypes)
        {
            Register<T>(true, forTypes);
        }

        /// <summary>
        /// With no service types given, T is registered as its own service; otherwise T implements
        /// all the listed types.
        /// </summary>
        private void Register<T>(bool asSingleton, params Type[] forTypes)
        {
            Type tType = typeof(T);

            IRegistration reg;
            if (forTypes != null && forTypes.Any())
            {
                var r = Component.For(forTypes).ImplementedBy(tType);
                reg = asSingleton ? r.LifestyleSingleton() : r.LifestyleTransient();
            }
            else
            {
                var r = Component.For(tType);
                reg = asSingleton ? r.LifestyleSingleton() : r.LifestyleTransient();
            }

            // The lock covers only the initialized check; the container call after it runs outside
            // the lock.
            lock (lockObject)
            {
                if (!initialized)
                {
                    // A type queued twice keeps its first registration; the second is only traced.
                    deferredRegistrationInstaller.QueueRegistration(tType, reg);
                    return;
                }
            }
            try
            {
                container.Register(reg);
            }
            catch (ComponentRegistrationException ex)
            {
                TraceLogger.WriteLine(string.Format("Could not register {0}: {1}", tType.FullName, ex));
                // Only the inner message is kept in the new exception; the full exception goes to
                // the trace log.
                throw new InvalidOperationException("Could not register " + tType.FullName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// The first call builds and fills the container; a null or empty componentId resolves by
        /// service type, otherwise by component name.
        /// </summary>
        public T Resolve<T>(string componentId = null)
        {
            lock (lockObject)
            {
                if (!initialized)
                {
                    Initialize();
                }
            }

            Type type = typeof(T);
            // The second lambda logs any other exception and turns it into an
            // InvalidOperationException naming T.
            return ExceptionExtensions.ThrowOnError<InvalidOperationException, T>(
                () => {
                    try
                    {
                        return string.IsNullOrEmpty(componentId) ? container.Resolve<T>() : container.Resolve<T>(componentId);
                    }
                    catch (DependencyResolverException ex)
                    {
                        TraceLogger.WriteLine("Could not resolve dependency for {0}: {1}", type.FullName, ex);
                        throw new InvalidOperationException("Could not construct an instance of " + type.FullName + ": " + ex.Message);
                    }
                    catch (ComponentResolutionException ex)
                    {
                        TraceLogger.WriteLine(string.Format("Could not resolve component {0}: {1}", type.FullName, ex));
                        throw new InvalidOperationException("Could not construct an instance of " + type.FullName + ": " + ex.Message);
                    }
                },
                ex =>
                {
                    TraceLogger.WriteLine("Undocumented exception encountered trying to resolve component {0}: {1}", type.FullName, ex);
                    return new InvalidOperationException("Could not construct an instance of " + type.FullName + ": " + ex.Message);
                }
            );
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing the container releases the components it tracks; an ObjectDisposedException
        /// wrapped in a factory exception is swallowed, which returns before container is set to
        /// null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    container?.Dispose();
                    container = null;
                }
                catch (Exception<FactoryExceptionArgs> e)
                {
                    if (e.InnerException is ObjectDisposedException)
                    {
                        // this happens a lot, ignore.
                        return;
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// initialized is set in finally, so a failed initialization is not retried: later Resolve
        /// calls use the container as far as it got.
        /// </summary>
        private void Initialize()
        {
            try
            {
                InitializeEnvironment();
                InitializeContainer();
                // Order matters: the environment variable and culture are set before any installer
                // runs, and the container needs its facilities and resolvers before components are
                // installed.
                RegisterComponents();
            }
            catch (InvalidOperationException ioe)
            {
                TraceLogger.WriteLine(string.Format("{0}", ioe));
                throw;
            }
            catch (Exception e)
            {
                TraceLogger.WriteLine(string.Format("{0}", e));
                throw new InvalidOperationException("Error initializing access to ACE core functionality : " + e.Message);
            }
            finally
            {
                initialized = true;
            }
        }

        private void InitializeEnvironment()
        {
            TraceLogger.WriteLine("AceCore is setting environment variables");
            // Process-scope only, so the value is visible to this process and child processes
            // started afterwards.
            Environment.SetEnvironmentVariable("EXEDIR", exedir, EnvironmentVariableTarget.Process);

            TraceLogger.WriteLine("AceCore is setting required default culture");
            EnvironmentUtility.SetDefaultThreadCurrentCulture();
        }

        private void InitializeContainer()
        {
            try
            {
                TraceLogger.WriteLine("AceCore is initializing the IOC container");
                container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();

                TraceLogger.WriteLine("AceCore is adding facilities");
                // With DeferredStart, startable components such as PluginRepository are started
                // once the install call finishes rather than as each is registered.
                container.AddFacility<StartableFacility>(f => f.DeferredStart());
                // Lets dependencies on arrays or collections be filled with every registered
                // implementation; the true argument allows an empty collection when none are
                // registered.
                container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));

                factory = container.Resolve<IGenericFactory>();
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine(string.Format("Error initializing the IOC container:\r\n{0}", ex));
                throw new InvalidOperationException("Error initializing the IOC container: " + ex.Message);
            }
        }

        private void RegisterComponents()
        {
            try
            {
                // Additional installers are added to the list once and then emptied, so they are
                // not installed a second time.
                additionalInstallers.ForEach(i => installers.Add(i));
                // The deferred installer goes last, so queued Register calls come after every
                // assembly installer.
                RegisterComponents(installers.Append(deferredRegistrationInstaller));
                additionalInstallers = new IWindsorInstaller[] { };
            }
            finally
            {
                // Set to null even on failure; later Register calls see initialized as true and go
                // straight to the container instead.
                deferredRegistrationInstaller = null;
            }
        }

        private void RegisterComponents(IEnumerable<IWindsorInstaller> installers)
        {
            try
            {
                TraceLogger.WriteLine("AceCore is registering components");
                container.Install(installers.ToArray());
                // Drops installed paths so ValidateInstallers does not pick them up again.
                dlls.RemoveAll(i => verifiedInstallers.Contains(i));
            }
            catch (Exception ex)
            {
                // Exceptions for which RequiresThrow is true pass through unchanged; all others
                // are logged and wrapped with the original kept as inner exception.
                if (ex.RequiresThrow())
                {
                    throw;
                }
                TraceLogger.WriteLine(string.Format("Error registering ACE core components:\r\n{0}", ex));
                throw new InvalidOperationException("Error registering ACE core components: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Collects registrations made before the container exists and applies them, after a fixed
        /// set of plugin services, when installed.
        /// </summary>
        private class DeferredRegistrationInstaller : IWindsorInstaller
        {

            private readonly Dictionary<Type, IRegistration> deferredRegistrations = new Dictionary<Type, IRegistration>();

            public void QueueRegistration(Type type, IRegistration registration)
            {
                if (deferredRegistrations.ContainsKey(type))
                {
                    TraceLogger.WriteLine("Could not register " + type.FullName + ": Type is already registered");
                    return;
                }

                deferredRegistrations[type] = registration;
            }

            public void Install(IWindsorContainer container, IConfigurationStore store)
            {
                // These plugin services are registered before the queued ones, so queued
                // registrations can depend on them.
                container.Register(Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton());
                container.Register(Component.For<PluginFactoryBase>().ImplementedBy<PackageManagement.Plugins.NugetPackagePluginFactory>());
                container.Register(Component.For<INugetPluginFolderInfoFactory>().ImplementedBy<NugetPluginFolderInfoFactory>());
                container.Register(Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>());
                container.Register(Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>());
                container.Register(Component.For<PluginRepository>().LifestyleSingleton().Start());
                // Queued registrations are applied in dictionary enumeration order, which the code
                // does not tie to call order.
                deferredRegistrations.ForEach(r =>
                    Register(container, r.Key, r.Value)
                );
            }

            /// <summary>
            /// Failures are only logged, so one bad queued registration does not stop the rest,
            /// unlike Register&lt;T&gt; after initialization, which throws.
            /// </summary>
            private void Register(IWindsorContainer container, Type type, IRegistration registration)
            {
                try
                {
                    TraceLogger.WriteLine("(deferred)Registering " + type.FullName);
                    container.Register(registration);
                }
                catch (ComponentRegistrationException ex)
                {
                    TraceLogger.WriteLine("Could not register " + type.FullName + ": " + ex.Message);
                }
            }

        }

    }

}

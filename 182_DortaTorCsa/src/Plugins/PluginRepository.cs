using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Security;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Plugins
{
    /// <summary>
    /// Holds a list of IPlugin Plugins and is used as a factory for the repository.
    /// </summary>
    public sealed class PluginRepository
    {
        #region Internal Members

        private readonly PluginXmlCache xmlCache;
        private readonly ThreadLocal<IPlugin> threadRoot = new ThreadLocal<IPlugin>();
        private bool isChangingFolder;

        private readonly PluginDependencyCycleFinder cycleFinder = new PluginDependencyCycleFinder();
        private readonly StringKeyDictionary<PluginProxy> plugins = new StringKeyDictionary<PluginProxy>( );
        private readonly List<IPlugin> blockedplugins = new List<IPlugin>();

        private readonly object lockObj = new object( );

        #endregion // Internal Members
        #region Events

        /// <summary>
        /// Occurs when the plug-in collection changes (removes and/or adds plug-ins).
        /// </summary>
        public event EventHandler PluginCollectionChanged;

        #endregion // Events
        #region Properties

        /// <summary>
        /// Prefixes of Core.Dependency plugins.
        /// </summary>
        [Obsolete("Use PluginUtility instead")]
        public static IEnumerable<string> CoreDependencyPluginPrefixes
        {
            get { return PluginUtility.CoreDependencyPluginPrefixes; }
        }

        /// <summary>
        /// Gets the factory for plug-ins.
        /// </summary>
        /// <value>The plug-in factory.</value>
        public PluginFactoryBase Factory { get; }

        /// <summary>
        /// Gets the plugin folder information factory.
        /// </summary>
        /// <value>The folder information factory.</value>
        public INugetPluginFolderInfoFactory FolderInfoFactory { get; }

        /// <summary>
        /// Gets the collection of plug-ins currently loaded.
        /// </summary>
        /// <value>The list of current plug-ins.</value>
        [Obsolete("Use FindPlugins instead")]
        public IEnumerable<IPlugin> Plugins => plugins?.Values.AsLocked(lockObj) ?? Enumerable.Empty<IPlugin>();

        /// <summary>
        /// Gets a value indicating whether this instance has any plugins.
        /// </summary>
        /// <value>Returns <c>true</c> if this instance has plugins; otherwise, <c>false</c>.</value>
        public bool HasPlugins => plugins?.AsLocked( lockObj )?.Any( ) ?? false;

        /// <summary>
        /// Gets the blocked plug-ins.
        /// </summary>
        /// <value>The blocked plug-ins.</value>
        public IEnumerable<IPlugin> BlockedPlugins => blockedplugins.AsLocked(lockObj);

        /// <summary>
        /// The ExtensionPointManager for this plugin repository.
        /// </summary>
        public ExtensionPointManager ExtensionPointManager { get; }

        /// <summary>
        /// Represents if a plug-in folder is being changed
        /// </summary>
        public bool IsChangingFolder
        {
            get
            {
                lock ( lockObj )
                {
                    return isChangingFolder;
                }
            }
        }

        public string UnauthorisedDirectoryAccess { get; private set; }

        #endregion // Properties
        #region Instance member

        internal static PluginRepository Instance { get; private set; }

        #endregion // Instance member

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginRepository"/> class.
        /// </summary>
        /// <param name="factory">The factory.</param>
        /// <param name="folderInfoFactory">The plug-in folder information factory.</param>
        /// <param name="extensionPointManager">The extension point manager.</param>
        /// <param name="xmlCache">The XML cache.</param>
        public PluginRepository(PluginFactoryBase factory, INugetPluginFolderInfoFactory folderInfoFactory, ExtensionPointManager extensionPointManager, PluginXmlCache xmlCache)
        {
            xmlCache.AssertNotNull(nameof(xmlCache));

            Factory = factory;
            FolderInfoFactory = folderInfoFactory;
            ExtensionPointManager = extensionPointManager;
            this.xmlCache = xmlCache;

            Instance = this;
        }
        #endregion // Constructors
        #region Methods

        /// <summary>
        /// Returns an <see cref="IPlugin" /> instance that satisfies the argument specified delegate
        /// </summary>
        public IPlugin FindPlugin(Func<IPlugin, bool> selector)
        {
            selector.AssertNotNull(nameof(selector));
            return plugins.Values.AsLocked(lockObj).FirstOrDefault(selector);
        }

        /// <summary>
        /// Returns all <see cref="IPlugin" /> instances that satisfies the argument specified delegate
        /// </summary>
        public IEnumerable<IPlugin> FindPlugins(Func<IPlugin, bool> selector )
        {
            selector.AssertNotNull(nameof(selector));
            return plugins.Values.AsLocked(lockObj).Where(selector).ToList();
        }

        /// <summary>
        /// Sets the plug-ins folder and tries to load all plugins found in that folder. The enumeration of the
        /// folder is recursive.
        /// </summary>
        /// <param name="containingFolder">The folder containing plug-ins</param>
        public void SetPluginsFolder(string containingFolder)
        {
            containingFolder.AssertNotNullOrEmpty("containingfolder");

            // Environment variables are expanded before the full path is built, so a value such as
            // "%ProgramData%\x" turns into an absolute path that can be compared with
            // PluginInstallPath.
            containingFolder = Path.GetFullPath(Environment.ExpandEnvironmentVariables(containingFolder));
            if ( !Directory.Exists( containingFolder ) )
            {
                TraceLogger.WriteLine( "Folder \"{0}\" does not exist.", containingFolder );
                return;
            }

            // Reset on every successful call, so a message from an earlier folder does not remain
            // once access works.
            UnauthorisedDirectoryAccess = string.Empty;
            var directory = new DirectoryInfo(containingFolder);
            try
            {
                // Enumerating every subfolder with a pattern that should match nothing is a cheap
                // probe: it throws UnauthorizedAccessException if any subfolder cannot be listed,
                // without gathering results.
                directory.GetFiles("dummy", SearchOption.AllDirectories);
            }
            catch (UnauthorizedAccessException ex)
            {
                try
                {
                    // Tries to grant authenticated users read and execute on the folder tree. If
                    // that also fails, the first access error is kept in
                    // UnauthorisedDirectoryAccess so callers can report it.
                    directory.GrantRights(FileSystemRights.ReadAndExecute, WellKnownSidType.AuthenticatedUserSid, false, true, true);
                }
                catch
                {
                    TraceLogger.WriteLine( "Application couldn't grant rights on all plug-in folders." );
                    UnauthorisedDirectoryAccess = ex.Message;
                }
            }

            // Only one folder change may run at a time. The flag also makes DoLoadPlugin hold back
            // its per-plugin change event, so a single event is raised in the finally block.
            lock ( lockObj )
            {
                if ( isChangingFolder )
                    throw new InvalidOperationException("PluginRepository is already changing folders!");
                isChangingFolder = true;
            }

            try
            {
                // Current plugins are unloaded before the scan. Any that cannot be unloaded stay
                // in the dictionary, so DoLoadPlugin returns the existing instance instead of
                // loading a second copy.
                ClearUnloadablePlugins( containingFolder );
                LoadAllPlugins(containingFolder);
            }
            finally
            {
                // The flag is cleared and the event raised even when loading throws, so later
                // calls are not locked out and listeners still see the partial result.
                lock ( lockObj )
                    isChangingFolder = false;
                new EventArgs().Raise( this, ref PluginCollectionChanged );
            }
        }

        /// <summary>
        /// Attempts to unload the plug-in.
        /// </summary>
        public bool TryUnloadPlugin( string pluginId )
        {
            // The extensions are unloaded while the lock is held, so no other thread can look up
            // the plugin part way through removal. The event is raised after the lock is released.
            PluginProxy plugin;
            var ret = false;
            lock (lockObj)
            {
                if ( plugins.TryGetValue(pluginId, out plugin))
                {
                    try
                    {
                        // The plugin is removed only when its extensions report a full unload.
                        // Otherwise it stays loaded and false is returned.
                        if (ExtensionPointManager.TryUnloadExtensions(plugin))
                        {
                            plugins.Remove(pluginId);
                            ret = true;
                        }
                    }
                    catch ( Exception e )
                    {
                        // Exceptions that RequiresThrow marks are rethrown. All others are logged
                        // and the method returns false.
                        if ( e.RequiresThrow( ) )
                        {
                            throw;
                        }

                        TraceLogger.WriteLine( "Error unloading {0} {1}", pluginId, e );
                    }
                }
            }

            if (ret)
            {
                new EventArgs().Raise( this, ref PluginCollectionChanged );
            }

            return ret;
        }

        /// <summary>
        /// Loads the plugin.
        /// </summary>
        /// <param name="pluginfolder">The plugin folder.</param>
        /// <returns>The loaded plug-in object.</returns>
        /// <exception cref="System.InvalidOperationException">If the plug-in object could not be loaded for some reason.</exception>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed")]
        public IPlugin LoadPlugin( string pluginfolder )
        {
            var info = FolderInfoFactory.CreateFolderInfo( pluginfolder );
            return LoadPlugin( info );
        }

        /// <summary>
        /// Loads the plugin.
        /// </summary>
        /// <param name="info">The plugin folder information.</param>
        /// <returns>The loaded plug-in object.</returns>
        /// <exception cref="System.InvalidOperationException">If the plug-in object could not be loaded for some reason.</exception>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed")]
        public IPlugin LoadPlugin( INugetPluginFolderInfo info )
        {
            IPlugin ret;
            try
            {
                Stopwatch stopwatch = Stopwatch.StartNew( );
                ret = DoLoadPlugin( info );
                TraceLogger.WriteLine($"Loaded plug-in {info.PluginId}, Version {info.Version} from {info.Folder} in {stopwatch.Elapsed.TotalMilliseconds:0.###}ms");
            }
            catch ( Exception ex )
            {
                // The failure is recorded as a validation message before it is rethrown, so the
                // scan can ignore the InvalidOperationException and still show why the load
                // failed.
                LoadPluginValidationProvider.AddMessage( info.PluginId, ValidationMessageCode.DeserializationError, ex );
                throw new InvalidOperationException( "Couldn't load plug-in " + info.PluginId + " from " + info.Folder +
                                                     ": " + ex.Message, ex );
            }

            // We are the top-level plugin in this load call. If we have dependencies, all
            // of them will be loaded while loading the parent.
            if ( ret == threadRoot.Value )
            {
                try
                {
                    if ( cycleFinder.HasDependencyCycles( ret ) )
                    {
                        LoadPluginValidationProvider.AddMessage( info.PluginId, ValidationMessageType.Warning, ValidationMessageCode.ValueInvalid,
                            "PROBLEM: Circular or cyclic plug-in reference(s) found. Stack:\r\n" + cycleFinder.StackHistory);
                    }
                }
                catch ( Exception ex )
                {
                    TraceLogger.WriteLine($"ERROR: Exception thrown when checking for plug-in {info.PluginId} cyclic references. Error={ex}");
                }

                // Cleared so the next top-level load can claim root. Root is kept per thread,
                // so parallel loads in LoadAllPlugins do not overwrite each other's value.
                threadRoot.Value = null;
            }
            
            return ret;
        }

        /// <summary>
        /// Attempts to load the dependency by finding the specified dependency. It takes into acount the plugin version
        /// requirements.
        /// </summary>
        /// <param name="parentplugin">The plugin to load the dependency for.</param>
        /// <param name="dependencyId">The dependency ID.</param>
        /// <param name="plugin">The loaded plugin, <c>null</c> if load fails.</param>
        /// <returns>Returns <c>true</c> if operation succeeds, otherwise <c>false</c>.</returns>
        internal bool TryLoadDependency(IPlugin parentplugin, string dependencyId, out IPlugin plugin)
        {
            parentplugin.AssertNotNull(nameof(parentplugin));
            dependencyId.AssertNotNullOrEmpty(nameof(dependencyId));

            //First see if the dependency is located in the parent plug-in's folder.
            if (TryLoadPluginDependency(Directory.GetParent(parentplugin.PluginPath).FullName, parentplugin, dependencyId, out plugin))
            {
                return true;
            }

            //If the dependency couldn't be resolved in the parent plug-in's folder check the global plug-ins.
            if (TryLoadPluginDependency(PluginPaths.PluginInstallPath, parentplugin, dependencyId, out plugin))
            {
                TraceLogger.WriteLine("Resolved {0} dependency {1} using global plug-ins.".FormatCurrent(parentplugin.PluginId, dependencyId));
                return true;
            }

            //Sorry.
            LoadPluginValidationProvider.AddMessage(parentplugin.PluginId, ValidationMessageType.Error, ValidationMessageCode.MissingDependency,
                "Couldn't resolve dependency " + dependencyId);
            return false;
        }

        /// <summary>
        /// Attempts to load a dependency for the parent plug-in.
        /// </summary>
        /// <param name="pluginFolder">The folder to find dependencies in.</param>
        /// <param name="parentPlugin">The parent plugin.</param>
        /// <param name="dependencyId">The dependency id.</param>
        /// <param name="plugin">The loaded plugin, <c>null</c> if load fails.</param>
        /// <returns>Returns <c>true</c> if operation succeeds, otherwise <c>false</c>.</returns>
        private bool TryLoadPluginDependency(string pluginFolder, IPlugin parentPlugin, string dependencyId, out IPlugin plugin)
        {
            lock ( lockObj )
            {
                // A plugin that is already loaded is reused unless its presence is SourceCode. In
                // that case a folder copy is searched for and loaded. The reused plugin only
                // counts when its version meets the parent's requirement.
                if ( plugins.TryGetValue( dependencyId, out PluginProxy existingPlugin ) && existingPlugin.Presence != PluginPresence.SourceCode )
                {
                    plugin = existingPlugin;
                    return parentPlugin.ValidateDependencyVersion( dependencyId, existingPlugin.SemanticPackageVersion );
                }
            }

            Stopwatch stopwatch = Stopwatch.StartNew( );
            //Find the correct version
            IEnumerable<INugetPluginFolderInfo> infos = Directory.GetDirectories(pluginFolder, dependencyId + "*")
                .Select(f => FolderInfoFactory.CreateFolderInfo(f))
                .Where(x => parentPlugin.ValidateDependencyVersion(dependencyId, x.Version));

            //Handle dependencies twice, once if it is there, find the highest to see if it is valid
            //and also check the global install folder for the correct version.
            INugetPluginFolderInfo info = FolderInfoFactory.GetHighestVersion(infos);
            // Returns null with false when no folder version meets the requirement.
            plugin = info == null ? null : DoLoadPlugin(info);
            TraceLogger.WriteLine($"Dependency {dependencyId} loaded in {stopwatch.Elapsed.TotalMilliseconds:0.###}ms");
            return plugin != null;
        }

        private IPlugin DoLoadPlugin( INugetPluginFolderInfo info )
        {
            bool raiseEvent = false;
            Stopwatch stopWatch = Stopwatch.StartNew( );
            PluginProxy plugin;
            lock ( lockObj )
            {
                // The check and the insertion happen under one lock, so two threads loading the
                // same ID end up sharing one proxy.
                if ( plugins.TryGetValue( info.PluginId, out plugin ) )
                {
                    // A second top-level, non-implicit plugin with the same ID from another folder
                    // is recorded as blocked. The instance already loaded is still returned.
                    if ( PluginUtility.IsToplevelPluginId( info.PluginId ) &&
                         !PluginUtility.IsImplicitDependency(info.PluginId) &&
                         !info.Folder.EqualsIgnoreCase( plugin.PluginPath ) )
                    {
                        blockedplugins.Add(new PluginProxy(info, this));
                    }

                    return plugin;
                }

                // The proxy is added before Initialize runs, so a cyclic dependency met during
                // initialisation finds this entry instead of recursing without end.
                plugin = new PluginProxy( info, this );
                plugins.Add( info.PluginId, plugin );
                // No change event while a folder change is under way. SetPluginsFolder raises one
                // at the end, and LoadAllPlugins checks signatures in bulk.
                raiseEvent = !IsChangingFolder;
            }

            TraceLogger.WriteLine($"Lookup time for plug-in {info.PluginId}, Version {info.Version} was {stopWatch.Elapsed.TotalMilliseconds:0.###}ms");
            stopWatch.Restart();

            // The first plugin created while root is unset becomes root, so LoadPlugin can tell
            // the outermost load from nested dependency loads.
            threadRoot.Value = threadRoot.Value ?? plugin;
            plugin.Initialize( info, this );
            ( (Action)( () => { Directory.SetLastAccessTimeUtc(info.Folder, DateTime.UtcNow); } ) ).TryExecute( true, "Could not set access time for folder " + info.Folder );

            TraceLogger.WriteLine($"Initialization time for plug-in {info.PluginId}, Version {info.Version} was {stopWatch.Elapsed.TotalMilliseconds:0.###}ms");
            stopWatch.Restart();

            if ( raiseEvent )
            {
                //checking sign errors after the collection changed.
                if (plugin.Presence == PluginPresence.Local)
                {
                    PluginSignatureValidator.LogSigningErrors(plugin);
                }

                TraceLogger.WriteLine($"Signing check time for plug-in {info.PluginId}, Version {info.Version} was {stopWatch.Elapsed.TotalMilliseconds:0.###}ms");
                new EventArgs().Raise( this, ref PluginCollectionChanged );
            }

            return plugin;
        }

        private void LoadAllPlugins( string containingFolder )
        {
            TraceLogger.WriteLine("Scanning folder \"" + containingFolder + "\" for plug-ins.");
            List<INugetPluginFolderInfo> packagesToLoad = FolderInfoFactory.CreateFolderInfos(containingFolder)
                .GroupBy( p => p.PluginId, p => p )
                .Select( p => FolderInfoFactory.GetHighestVersion( p ) )
                .ToList();

            //Core plug-ins should be loaded from a global location. Add them seperately
            //if the folder being seached is not the installation folder.
            if ( !Path.GetFullPath( containingFolder ).EqualsIgnoreCase( PluginPaths.PluginInstallPath ) )
            {
                var core = new DirectoryInfo( PluginPaths.PluginInstallPath );
                List<INugetPluginFolderInfo> corePackages = core.GetDirectories().Where( d => PluginUtility.IsCoreDependency( d.Name ) )
                    .Select( d => FolderInfoFactory.CreateFolderInfo( d ) )
                    .GroupBy( p => p.PluginId, p => p)
                    .Select( p => FolderInfoFactory.GetHighestVersion( p ) )
                    .OrderBy( p => p.FolderInfo.LastAccessTimeUtc )
                    .ToList();

                packagesToLoad.AddRange( corePackages );
            }

            var stopWatch = Stopwatch.StartNew( );
            //Start caching the files.
            var xmlCacheTimer = Stopwatch.StartNew();
            // XML caching runs in the background while plugins load. The continuation only logs
            // and never throws, so the later Wait does not fail because of caching.
            var cachingTask = xmlCache.BeginEncaching( packagesToLoad )
                .ContinueWith( t => {
                    t.Exception.RunIfNotNull( ex => { TraceLogger.WriteLine( "Error while caching XML:\r\n{0}", ex ); } );
                    TraceLogger.WriteLine(
                        $"Finished caching XML from {containingFolder} in {xmlCacheTimer.Elapsed.TotalMilliseconds:0.###}ms");
                    xmlCacheTimer.Stop();
                }, TaskScheduler.Default );
            
            try
            {
                Parallel.ForEach( packagesToLoad, p =>
                {
                    try
                    {
                        // A failed plugin has already recorded its validation message in
                        // LoadPlugin, so the InvalidOperationException is swallowed and the other
                        // plugins keep loading.
                        LoadPlugin(p);
                    }
                    catch ( InvalidOperationException )
                    {
                        // Ignore
                    }
                } );
                double loadTime = stopWatch.Elapsed.TotalMilliseconds;
                // The set of local plugins is copied under the lock before the parallel signature
                // checks, so those checks do not iterate the live dictionary.
                Parallel.ForEach( plugins.AsLocked( lockObj ).Where( kv => kv.Value.Presence == PluginPresence.Local )
                    .Select( kv => kv.Value )
                    .ToList(),
                    p =>
                    {
                        PluginSignatureValidator.LogSigningErrors(p);
                    } );
                TraceLogger.WriteLine( $"Time to check signing for plugins {stopWatch.Elapsed.TotalMilliseconds - loadTime:0.###}ms" );
                cachingTask.Wait( );
            }
            catch ( AggregateException )
            {
                //Ignore
            }
            finally
            {
                TraceLogger.WriteLine($"Finished loading plugins from {containingFolder} in {stopWatch.Elapsed.TotalMilliseconds:0.###}ms");
                stopWatch.Stop( );
                // The cache is cleared in every case, so cached XML only lives for one scan.
                xmlCache.Clear( );
            }
        }

        private void ClearUnloadablePlugins( string containingFolder )
        {
            // A snapshot is taken because TryUnloadPlugin removes entries from the dictionary
            // being enumerated.
            var pluginsList = plugins.AsLocked( lockObj ).ToList( );
            if ( pluginsList.Any( ) )
            {
                TraceLogger.WriteLine( "PluginRepository is attempting to unload current plug-ins." );
                pluginsList.ForEach(p => TryUnloadPlugin( p.Key ) );
                if ( plugins.AsLocked( lockObj ).Any( ) )
                {
                    TraceLogger.WriteLine( "PluginRepository is retaining the following plug-ins because they were too heavily loaded to remove:" +
                                           string.Join( "\r\n - ", plugins.AsLocked( lockObj ).Select( p => p.Key ) ) );
                }
            }
            ValidationMessageProvider provider = ValidationMessageService.OpenProvider( "Root::Plugin Validation Event" );
            // Messages from earlier loads are cleared first, so the validation provider only shows
            // problems from this scan. The list is copied because RemoveMessage changes the
            // collection.
            provider.SafeValidationMessages.ToList( ).ForEach( provider.RemoveMessage );
            
            TraceLogger.WriteLine( "Clearing blocked plug-ins.", containingFolder );
            lock ( lockObj )
            {
                blockedplugins.Clear( );
            }
        }

        #endregion // Methods
    }
}

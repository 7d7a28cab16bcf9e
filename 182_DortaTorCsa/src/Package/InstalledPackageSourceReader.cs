using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;
using NuGet;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// A source reader for for the folder that contains installed packages.
    /// This class extends the <see cref="PackageSourceReader"/> to integrate
    /// with the loading and validation of plug-ins.
    /// </summary>
    internal class InstalledPackageSourceReader : PackageSourceReader
    {
        #region Fields

        /// <summary>
        /// Keyed by plug-in rather than package id; Update and Remove(string) find entries by
        /// comparing each plug-in's PackageId, so all access goes under a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<IPlugin, Package> installedPackages = new Dictionary<IPlugin, Package>();
        private PluginRepository pluginRepository;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledPackageSourceReader" /> class.
        /// </summary>
        /// <param name="pluginRepository">The plug-in repository.</param>
        /// <param name="xmlCache">The XML cache to use to avoid multiple reads on the package .nuspec files.</param>
        public InstalledPackageSourceReader(PluginRepository pluginRepository, PluginXmlCache xmlCache = null)
            : base(new PackageSource { Name = "Installed Packages", Uri = PluginPaths.PluginInstallPath }, CreatePluginRepository(xmlCache))
        {
            // The base constructor has already run with its own plug-in repository, so this check
            // only covers the repository given to each PluginProxy.
            pluginRepository.AssertNotNull(nameof(pluginRepository));
            this.pluginRepository = pluginRepository;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the currently installed plug-ins.
        /// </summary>
        public IEnumerable<IPlugin> InstalledPlugins
        {
            get
            {
                lock (installedPackages)
                {
                    // A snapshot copied while the lock is held.
                    return installedPackages.Keys.ToList();
                }
            }
        }

        /// <summary>
        /// Gets an array of the currently installed packages.
        /// </summary>
        public KeyValuePair<IPlugin, Package>[] InstalledPackages
        {
            get
            {
                lock (installedPackages)
                {
                    // Copying to an array inside the lock gives callers a snapshot that later
                    // changes cannot disturb.
                    return installedPackages.ToArray();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the currently installed plug-in/package entry.
        /// </summary>
        /// <param name="plugin">The plug-in.</param>
        /// <param name="package">The package.</param>
        public void Update(IPlugin plugin, IPackage package)
        {
            plugin.AssertNotNull(nameof(plugin));
            package.AssertNotNull(nameof(package));
            lock (installedPackages)
            {
                // All entries whose PackageId matches the plug-in's PluginId are dropped first, so
                // each plug-in id keeps only one entry. The keys are copied with ToList because a
                // dictionary cannot be changed while its keys are enumerated.
                installedPackages.Keys.Where(x => x.PackageId == plugin.PluginId).ToList().ForEach(p => installedPackages.Remove(p));
                installedPackages.Add(plugin, new Package(Source, package));
            }
        }

        /// <summary>
        /// Removes the package from the enumeration.
        /// </summary>
        /// <param name="packageId">The package identifier.</param>
        /// <returns>True if the package was removed.</returns>
        internal override bool Remove(string packageId)
        {
            lock (installedPackages)
            {
                var didWork = false;
                foreach (var p in installedPackages.Keys.Where(p => p.PackageId == packageId).ToList())
                {
                    // Remove comes before the || so the base removal is tried for every match and
                    // a later failure cannot hide an earlier success.
                    didWork = installedPackages.Remove(p) && base.Remove(packageId) || didWork;
                }
                return didWork;
            }
        }

        /// <summary>
        /// Removes the plugin and its package from the installed packages
        /// per the plug-in. This allows the installation management code to
        /// delete a current package per version after an unplug.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <returns>True if the plug-in and its version was removed.</returns>
        internal bool Remove(IPlugin plugin)
        {
            lock (installedPackages)
            {
                if (plugin != null)
                {
                    // A plug-in that is not registered is reported as not removed.
                    Package entry;
                    if (!installedPackages.TryGetValue(plugin, out entry))
                    {
                        return false;
                    }
                    var wrappedPackage = entry.WrappedPackage;
                    // The base removal only runs if the dictionary entry was actually removed.
                    return installedPackages.Remove(plugin) && base.Remove(wrappedPackage);
                }
                return false;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the repository reference means PluginProxy objects made by a later read
                // would get null.
                pluginRepository = null;
                lock (installedPackages)
                {
                    installedPackages.Clear();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads all packages in the repository
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// This synchronous method looks more complicated than it needs to be, but it has a two-fold purpose. First, it finds
        /// the locally stored plugin packages, which it does rapidly. Then, it checks for and associates an installed <see cref="IPlugin"/>
        /// object with each reported installed package. This requires loading each plugin, which requires hitting the disk; and
        /// therefore, is much slower (for all the packages). This method has versions of the work, both by plugin and by package. The
        /// packages will reveal themselves top down (as we expect the user to want the latest packages looked up first); but the lookup
        /// is matching in an indiosyncratic manner when they are stored locally. With the ability to modify a plugin folder and
        /// adjust the name of the XML file, it is not possible to determine which plugin file is which (regardless of folder name).
        /// It would be possible to store the actual plug-in file name in the package manifest, but this would prevent customization
        /// and/or modification by the end user. So, this method builds a lookup which is then used to trim any redundant associations.
        /// </remarks>
        protected override IEnumerable<IPackage> DoReadRepository()
        {
            TraceLogger.WriteLine("InstalledPackageSourceReader is looking for installed packages.");
            // Folders are grouped by plug-in id, with each group in descending version order, so
            // the newest version of a plug-in is matched first and claims its package in the
            // lookup before older folders are seen.
            var folders = PluginUtility.GetPluginFolders(Source.Uri).GroupBy(p => p.PluginId).SelectMany(g => from p in g orderby p.Version descending select p);
            var watch = Stopwatch.StartNew();
            lock (installedPackages)
            {
                CancelToken.Token.ThrowIfCancellationRequested();
                // The lookup is keyed "id.version", ignoring case, and seeded with plug-ins from
                // earlier reads, so a repeat read reuses their plug-in objects rather than making
                // new ones.
                var pluginLookup = installedPackages.Keys.ToDictionary(p => $"{p.PackageId}.{p.SemanticPackageVersion}", StringComparer.InvariantCultureIgnoreCase);
                foreach (var folder in folders)
                {
                    TraceLogger.WriteLine("InstalledPackageSourceReader is finding plug-in for {0} {1}.", folder.PluginId, folder.Version);
                    var now = watch.Elapsed.TotalMilliseconds;
                    try
                    {
                        // this finds the package in the nuget local repository...the package identifier is the id
                        // in the nuspec file and the version is the version folder under that folder. this is
                        // the rough cast that quickly identifies version folders that contain packages.
                        var package = Repository.FindPackage(folder.PluginId, folder.Version);
                        // The fallback takes the newest local package for the id that is not
                        // already claimed by another plug-in. For example, with 1.2.0 claimed and
                        // 1.1.0 free, it picks 1.1.0.
                        if (package == null && folder.Version == PluginUtility.SemanticNoVersion)
                        {
                            // with a version of zero, we are really looking for a local package
                            // that has no plugin version. the id comes from the folder name.
                            // a version of zero can also mean there is no local version... in
                            // that case, the lookup remains null.
                            package = Repository.FindPackagesById(folder.PluginId).Where(p => !pluginLookup.ContainsKey($"{p.Id}.{p.Version}")).OrderByDescending(p => p.Version).FirstOrDefault();
                        }
                        if (package == null)
                        {
                            // package is not installed locally
                            TraceLogger.WriteLine("InstalledPackageSourceReader has no local package for plug-in {0} {1}", folder.PluginId, folder.Version);
                            continue;
                        }

                        // look in the current installed packages for a match...if there is no match and there
                        // is a match in the plugins we know about, it is likely that it is a previously missing
                        // package that has been restored...so the code must update the installed packages collection.
                        // if the version folder is zero, the update has to allow for a version change in the
                        // local package and not invoke the updated notification.
                        IPlugin plugin = null;
                        var found = $"{package.Id}.{package.Version}";                        
                        // A hit means the package is already paired with a plug-in. For a
                        // no-version folder that only means another folder got there first, so the
                        // folder is skipped. Otherwise the existing entry is refreshed to the
                        // package just read.
                        if (pluginLookup.TryGetValue(found, out plugin))
                        {
                            if (folder.Version == PluginUtility.SemanticNoVersion)
                            {
                                TraceLogger.WriteLine("InstalledPackageSourceReader has no local package for plug-in {0}", folder.PluginId);
                                continue;
                            }
                            installedPackages[plugin].SetWrappedPackage(package);
                        }
                        else
                        {
                            // the plug-in must be newly created just for this package.
                            // this logic makes sure we are able to reassociate the new
                            // plugin to any local packages that were previously missing.
                            plugin = new PluginProxy(folder, pluginRepository);
                            // The package is added to the lookup too, so later folders in this
                            // same pass cannot claim it again.
                            installedPackages.Add(plugin, new Package(Source, package));
                            pluginLookup.Add(found, plugin);
                        }
                        TraceLogger.WriteLine("InstalledPackageSourceReader found plug-in for {0} {1} in {2:0.###}ms.", folder.PluginId, folder.Version, watch.Elapsed.TotalMilliseconds - now);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions that RequiresThrow marks are rethrown; any other failure is
                        // logged and skips just this folder, so one bad plug-in does not stop the
                        // read.
                        if (ex.RequiresThrow())
                        {
                            throw;
                        }
                        TraceLogger.WriteLine("InstalledPackageSourceReader could not add lookup for plug-in {0} {1}:\r\n{2}.", folder.PluginId, folder.Version, ex);
                    }
                }
                TraceLogger.WriteLine("InstalledPackageSourceReader is finished finding plug-ins for installed packages in {0:0.###}ms", watch.Elapsed.TotalMilliseconds);
                // The result is a snapshot copied while the lock is held.
                return installedPackages.Values.Select(ip => ip.WrappedPackage).ToList();
            }
        }

        /// <summary>
        /// Creates a new plug-in repository as a package repository.
        /// </summary>
        /// <param name="xmlCache">The xml cache.</param>
        /// <returns>A package repository for installing/updating plug-ins.</returns>
        private static IPackageRepository CreatePluginRepository(PluginXmlCache xmlCache = null)
        {
            TraceLogger.WriteLine("InstalledPackageSourceReader is setting up a repository for installed packages.");
            var pluginFileSystem = new PluginFileSystem(PluginPaths.PluginInstallPath, xmlCache);
            // The repository reads the plug-in install folder through PluginFileSystem, so the
            // xmlCache passed in can serve .nuspec reads.
            return new OptimizedLocalPackageRepository(new DefaultPackagePathResolver(pluginFileSystem), pluginFileSystem, true);
        }

        #endregion
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Package;
using DortaTor.Csa.PackageManagement.Plugins;
using DortaTor.Csa.Plugins;
using NuGet.Frameworks;
using NuGet.Protocol.Core.Types;

namespace DortaTor.Csa.PackageManagement.Package
{
    /// <summary>
    /// Wrapper around physical Nuget repists and feeds to retrieve information about available plugin packages.
    /// </summary>
    internal class InstalledPackageSourceReader : PackageSourceReader
    {
        private PluginRepository pluginRepository;
        private readonly PluginXmlCache xmlCache;
        /// <summary>
        /// Keyed by plugin instance. Every access locks on this dictionary itself.
        /// </summary>
        private readonly Dictionary<IPlugin, PackageManagement.Package.Package> installedPackages = new Dictionary<IPlugin, Package>();

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledPackageSourceReader"/> class.
        /// </summary>
        /// <param name="xmlCache">Contains memebers for cache or plugin.xml</param>
        public InstalledPackageSourceReader(PluginRepository pluginRepository, PluginXmlCache xmlCache = null)
            : base(new CsaPackageSource(PluginPaths.PluginInstallPath, "Installed Packages"))
        {
            pluginRepository.AssertNotNull(nameof(pluginRepository));
            this.pluginRepository = pluginRepository;
            // Optional. When null, nuspec caching is skipped during DoReadRepository.
            this.xmlCache = xmlCache;
        }

        /// <summary>
        /// Gets all installed plugin instances.
        /// </summary>
        public IEnumerable<IPlugin> InstalledPlugins
        {
            get
            {
                lock (this.installedPackages)
                {
                    // Like InstalledPackages, this returns a snapshot copied while the lock is held.
                    return this.installedPackages.Keys.ToList();
                }
            }
        }

        public KeyValuePair<IPlugin, PackageManagement.Package.Package>[] InstalledPackages
        {
            get
            {
                lock (this.installedPackages)
                {
                    // A snapshot copied while the lock is held.
                    return this.installedPackages.ToArray();
                }
            }
        }

        /// <summary>
        /// Updated the association between the plugin instances the package instances.
        /// </summary>
        /// <param name="plugin">Plugin instance that belongs to the package.</param>
        /// <param name="package">Package instance that contain the plugin.</param>
        public void Update(IPlugin plugin, IPackageSearchMetadata package)
        {
            // update the indexes
            plugin.AssertNotNull(nameof(plugin));
            package.AssertNotNull(nameof(package));
            lock (this.installedPackages)
            {
                // Keeps at most one entry per package id by dropping every plugin whose PackageId
                // equals the new PluginId, compared ordinally. ToList is needed because removing
                // while enumerating Keys throws.
                this.installedPackages
                    .Keys
                    .Where(x => x.PackageId == plugin.PluginId)
                    .ToList()
                    .ForEach(p => this.installedPackages.Remove(p));

                this.installedPackages.Add(plugin, new PackageManagement.Package.Package(package));
            }
        }

        #region Overrides

        /// <summary>
        /// Removes all versions of a package given its id
        /// </summary>
        /// <param name="packageId">Id of package to remove</param>
        /// <returns>True of package removed. False if not found</returns>
        internal override bool Remove(string packageId)
        {
            lock (this.installedPackages)
            {
                bool removed = false;
                foreach(var installedPlugin in this.installedPackages.Keys.Where(p => p.PackageId == packageId).ToList())
                {
                    // The remove call comes first so it still runs after removed is true.
                    // base.Remove runs only when the dictionary entry was removed.
                    removed = (this.installedPackages.Remove(installedPlugin) && base.Remove(packageId)) || removed;
                }
                return removed;
            }
        }

        internal bool Remove(IPlugin plugin)
        {
            lock (this.installedPackages)
            {
                if (plugin != null)
                {
                    // A plugin that is not registered is reported as not removed.
                    PackageManagement.Package.Package entry;
                    if (!this.installedPackages.TryGetValue(plugin, out entry))
                    {
                        return false;
                    }
                    var package = entry.WrappedPackage;
                    return this.installedPackages.Remove(plugin) && base.Remove(package);
                }
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.pluginRepository = null;

                lock (this.installedPackages)
                {
                    this.installedPackages.Clear();
                }
            }
            base.Dispose(disposing);
        }

        protected override Task<IEnumerable<IPackageSearchMetadata>> DoReadRepository()
        {
            TraceLogger.WriteLine("InstalledPackageSourceReader is looking for installed packages.");
            // Folders are grouped per plugin id with the highest version first, so each id's
            // newest folder is processed first.
            var versionComparer = new NugetPluginFolderVersionComparer();

            // find top-level folders of package installs,
            // ordered by highest version first for each plug-in.
            var pluginFolders = pluginRepository.FolderInfoFactory.CreateFolderInfos(Source.Source)
                        .GroupBy(p => p.PluginId)
                        .SelectMany(g => g.OrderByDescending(p => p, versionComparer))
                        .ToList();

            // Caching runs alongside the loop and is waited on before returning.
            var fileStoreTask = this.xmlCache?.BeginEncaching(pluginFolders.Select(f => f.NuspecPath));

            var stopWatch = Stopwatch.StartNew();
            lock (this.installedPackages)
            {
                // Cancellation is checked once, before the loop, not for each folder.
                CancelToken.Token.ThrowIfCancellationRequested();
                // The key has the form "<id>.<version>", ignoring case, for example
                // "Foo.Bar.1.2.0". Two installed plugins with the same key make ToDictionary
                // throw.
                var installedIndex = this.installedPackages.Keys.ToDictionary(p => $"{p.PackageId}.{p.SemanticPackageVersion}", StringComparer.InvariantCultureIgnoreCase);
                foreach (var pluginFolderInfo in pluginFolders)
                {
                    TraceLogger.WriteLine("InstalledPackageSourceReader is finding plug-in for {0} {1}.", pluginFolderInfo.PluginId, pluginFolderInfo.Version);
                    var msStart = stopWatch.Elapsed.TotalMilliseconds;
                    try
                    {
                        if (string.IsNullOrEmpty(pluginFolderInfo.NuspecPath))
                        {
                            TraceLogger.WriteLine("InstalledPackageSourceReader has no local package for plug-in {0} {1}", pluginFolderInfo.PluginId, pluginFolderInfo.Version);
                            continue;
                        }

                        var metadata = new CsaNuspecReader(pluginFolderInfo);
                        var package = new CsaPackageSearchMetadata(metadata.GetIdentity(), NuGetFramework.AnyFramework, metadata);

                        if (package == null)
                        {
                            TraceLogger.WriteLine("InstalledPackageSourceReader has no local package for plug-in {0} {1}", pluginFolderInfo.PluginId, pluginFolderInfo.Version);
                            continue;
                        }

                        IPlugin plugin = null;
                        var index = $"{package.Identity.Id}.{package.Identity.Version}";
                        if (installedIndex.TryGetValue(index, out plugin))
                        {
                            // this entry must be updated with the physical package
                            if (pluginFolderInfo.Version == PluginUtility.NoVersionString)
                            {
                                // do not use versionless folder
                                TraceLogger.WriteLine("InstalledPackageSourceReader has no local package for plug-in {0}", pluginFolderInfo.PluginId);
                                // Only entries already indexed are skipped. A versionless folder
                                // with no existing entry still gets a proxy below.
                                continue;
                            }

                            // update the existing entry
                            this.installedPackages[plugin].SetWrappedPackage(package);
                        }
                        else
                        {
                            // Indexing the new proxy makes a later folder with the same id and
                            // version update this entry instead of adding a second one.
                            plugin = new PluginProxy(pluginFolderInfo, this.pluginRepository);

                            // this entry will be loaded by the plugin repository on demand
                            this.installedPackages.Add(plugin, new Package(package));

                            // index the result for quicker updates in the future
                            installedIndex.Add(index, plugin);
                        }
                        TraceLogger.WriteLine("InstalledPackageSourceReader found plug-in for {0} {1} in {2:0.###}ms.", pluginFolderInfo.PluginId, pluginFolderInfo.Version, stopWatch.Elapsed.TotalMilliseconds - msStart);
                    }
                    catch (Exception ex)
                    {
                        // Any exception that is not rethrown skips only this folder.
                        if(ex.RequiresThrow()) throw;
                        // ignore the installed package and continue processing others
                        TraceLogger.WriteLine("InstalledPackageSourceReader could not add lookup for plug-in {0} {1}:\r\n{2}.", pluginFolderInfo.PluginId, pluginFolderInfo.Version, ex);
                    }
                }

                // this ensures all the cached nuspecs have been updated to disk.
                fileStoreTask?.Wait();
                TraceLogger.WriteLine("InstalledPackageSourceReader is finished finding plug-ins for installed packages in {0:0.###}ms", stopWatch.Elapsed.TotalMilliseconds);
                // The result is a snapshot copied while the lock is held.
                return Task.FromResult(this.installedPackages.Values.Select(ip => ip.WrappedPackage).ToList().AsEnumerable());
            }
        }

        #endregion
    }
}

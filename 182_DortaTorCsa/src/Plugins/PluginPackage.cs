/*
 * Wraps a plug-in package for display and install decisions. A package built alone is treated as
 * available for download. One built from an installed plug-in is checked for newer versions of
 * itself and of its installed dependencies. Both constructors end in CheckAvailability, which
 * compares the running application version with the highest application build version required by
 * the package and any updates found. Update detection walks the installed dependency graph by
 * following the CRLF-separated ids in each PackageDependencies string.
 */
namespace DortaTor.Csa.Plugins
{
    using System.Collections.Generic;
    using System.Linq;

    using Package;

    using Logging;
    using Security;
    using Validation;

    /// <summary>
    /// Provides an abstraction over a <see cref="IPlugin"/> and its related packages.
    /// </summary>
    public class PluginPackage
    {
        /// <summary>
        /// Newer available packages found by CheckForUpdates, at most one per visited package id.
        /// Stays empty for the download-only constructor.
        /// </summary>
        private readonly List<Package> updates = new List<Package>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginPackage"/> class.
        /// </summary>
        /// <param name="package">The package.</param>
        internal PluginPackage(Package package)
        {
            package.AssertNotNull(nameof(package));

            this.PackageInfo = package;
            this.State = PackageState.Available;
            this.Status = "Plug-in is available for download.";
            // With no updates collected, only this package's own required application version
            // decides CanInstall.
            this.CheckAvailability();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginPackage"/> class.
        /// </summary>
        internal PluginPackage(IPlugin plugin, Package installedPackage, Package[] installedPackages, Package[] availablePackages)
        {
            plugin.AssertNotNull(nameof(plugin));
            installedPackage.AssertNotNull(nameof(installedPackage));
            installedPackages.AssertNotNull(nameof(installedPackages));
            availablePackages.AssertNotNull(nameof(availablePackages));

            this.Plugin = plugin;
            this.PackageInfo = installedPackage;
            // Must run before CheckAvailability, because the updates it collects can raise the
            // required application version.
            this.CheckForUpdates(installedPackage, installedPackages, availablePackages);
            // Removal is offered only for packages that are not core dependencies.
            this.CanRemove = !PluginUtility.IsCoreDependency(this.PackageInfo?.PackageId);
            this.CheckAvailability();
        }

        /// <summary>
        /// Gets the plug-in.
        /// </summary>
        public IPlugin Plugin { get; }

        public IPackageInfo PackageInfo { get; }

        public PackageState State { get; internal set; }

        public string Status { get; internal set; }

        public bool CanRemove { get; }

        public bool CanInstall { get; private set; }

        public string NotAvailableMessage { get; private set; }

        public bool PluginHasSignatureErrors => this.Plugin != null && !PluginSignatureValidator.IsProperlySigned(this.Plugin);

        /// <summary>
        /// Empty when there is no plug-in or when its signature validates.
        /// </summary>
        public string PluginSignatureErrors => (this.Plugin != null && !PluginSignatureValidator.IsProperlySigned(this.Plugin)) ? PluginSignatureValidator.GetSigningErrorMessage(this.Plugin) : string.Empty;

        internal IEnumerable<Package> Updates => this.updates.AsReadOnly();

        private void CheckAvailability()
        {
            // Example: if the installed package needs 5.1 and an update needs 5.3, appVersion is
            // 5.3, so an application at 5.2 cannot install.
            var appVersion = this.updates.Prepend(this.PackageInfo).Max(p => p.PackageTags.ApplicationBuildVersion);
            this.CanInstall = RuntimeEnvironment.CurrentApplicationVersion.CompareTo(appVersion) >= 0;
            this.NotAvailableMessage = this.CanInstall ? string.Empty : $"ACE version {appVersion} or above is required in order to use this plug-in";
        }

        private void CheckForUpdates(IPackageInfo package, Package[] installedPackages, Package[] availablePackages)
        {
            var all = this.GetDependencies(package, installedPackages).Prepend(package);
            foreach (var pkg in all)
            {
                // Picks the highest available version that is strictly newer than the installed
                // one. For example, installed 1.2.0 with 1.1.0, 1.3.0 and 2.0.0 available yields
                // 2.0.0. With only 1.1.0 available, nothing is added.
                availablePackages
                    .Where(p => p.PackageId.EqualsIgnoreCase(pkg.PackageId))
                    .OrderByDescending(p => p.WrappedPackage.Version)
                    .FirstOrDefault(p => p.WrappedPackage.Version.CompareTo(NuGet.SemanticVersion.Parse(pkg.SemanticPackageVersion)) > 0)
                    .RunIfNotNull(u => this.updates.Add(u));
            }

            if (this.updates.Any())
            {
                this.State = PackageState.UpdateAvailable;
                this.Status = "Plug-in is installed and can be updated:";
                // Each update adds one line naming its id and target version.
                this.updates.ForEach(u => this.Status += $"\r\n{u.PackageId} to version {u.PackageVersion}");
            }
            else
            {
                this.State = PackageState.Installed;
                this.Status = "Plug-in is installed and has no updates available.";
            }
        }

        private IEnumerable<IPackageInfo> GetDependencies(IPackageInfo info, Package[] installedPackages)
        {
            // Seeding the set with the root id stops a cycle back to the root from yielding the
            // root as its own dependency.
            var visited = new HashSet<string>(System.StringComparer.InvariantCultureIgnoreCase) { info.PackageId };
            return this.GetDependencies(info, installedPackages, visited);
        }

        private IEnumerable<IPackageInfo> GetDependencies(IPackageInfo info, Package[] installedPackages, HashSet<string> visited)
        {
            var ids = new HashSet<string>(System.StringComparer.InvariantCultureIgnoreCase);
            // Ids with no match in installedPackages are dropped, so uninstalled dependencies and
            // everything below them are never checked for updates.
            info.PackageDependencies?.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).ForEach(id => ids.Add(id));
            // Each dependency is yielded once, even when shared by several paths or part of a
            // cycle.
            foreach (var dependency in installedPackages.Where(p => ids.Contains(p.PackageId)))
            {
                if (!visited.Add(dependency.PackageId))
                {
                    continue;
                }

                yield return dependency;
                // Depth-first: each dependency is yielded before its own dependencies. The shared
                // visited set is filled lazily while the caller enumerates.
                foreach (var subDependency in this.GetDependencies(dependency, installedPackages, visited))
                {
                    yield return subDependency;
                }
            }
        }
    }
}

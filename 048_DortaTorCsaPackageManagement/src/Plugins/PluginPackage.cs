using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Package;
using DortaTor.Csa.PackageManagement.Plugins;
using DortaTor.Csa.Plugins;

namespace DortaTor.Csa.PackageManagement.Plugins
{
    using Package = DortaTor.Csa.PackageManagement.Package.Package;

    /// <summary>
    /// Represent the information about the installed plugin.
    /// </summary>
    public class PluginPackage
    {
        /// <summary>
        /// Starts empty, so CheckAvailability in the single-package constructor sees only
        /// PackageInfo.
        /// </summary>
        private List<IPackageInfo> updates = new List<IPackageInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginPackage"/> class.
        /// </summary>
        /// <param name="package"></param>
        internal PluginPackage(IPackageInfo package)
        {
            package.AssertNotNull(nameof(package));

            PackageInfo = package;
            // Entries built this way describe feed packages offered as updates, so they start as
            // Available and have no Plugin.
            State = PackageManagement.Package.PackageState.Available;

            // With no updates collected, the required application version here comes from this
            // package alone.
            CheckAvailability();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginPackage"/> class.
        /// </summary>
        /// <param name="plugin">Associated plugin instance</param>
        /// <param name="installedPackage">Installed package</param>
        /// <param name="installedPackages">All installed packages</param>
        /// <param name="updateablePackages">All available plugins from the feeds</param>
        internal PluginPackage(IPlugin plugin, IPackageInfo installedPackage, IEnumerable<IPackageInfo> installedPackages, IEnumerable<IPackageInfo> updateablePackages)
        {
            plugin.AssertNotNull(nameof(plugin));
            installedPackage.AssertNotNull(nameof(installedPackage));
            updateablePackages.AssertNotNull(nameof(updateablePackages));

            Plugin = plugin;
            PackageInfo = installedPackage;
            // This must run before CheckAvailability, because the required version is taken over
            // the installed package and all updates found here.
            CheckForUpdates(installedPackage, installedPackages, updateablePackages);

            // Remove button is disabled for certain installed plugins
            CanRemove = !PluginUtility.IsCoreDependency(PackageInfo?.PackageId);

            CheckAvailability();
        }

        /// <summary>
        /// Gets the plugin installed
        /// </summary>
        public IPlugin Plugin { get; }

        /// <summary>
        /// Gets the information about the package that contains the plugin.
        /// </summary>
        public IPackageInfo PackageInfo { get; }

        /// <summary>
        /// Package state
        /// </summary>
        public PackageManagement.Package.PackageState State { get; internal set; }

        public string Status { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the package can be removed.
        /// </summary>
        public bool CanRemove { get; }

        /// <summary>
        /// Gets a value indicating whether the package can be installed
        /// Package cannot be installed if it is incompatible with current version of Lexicon
        /// </summary>
        public bool CanInstall { get; private set; }

        /// <summary>
        /// Gets the not available message
        /// </summary>
        public string NotAvailableMessage { get; private set; }

        /// <summary>
        /// Returns true if the plugin assemblies are not properly signed
        /// </summary>
        public bool PluginHasSignatureErrors
        {
            get
            {
                // Update entries have no plugin, so they report no signature errors.
                if (Plugin == null) return false;
                return !Security.PluginSignatureValidator.IsProperlySigned(Plugin);
            }
        }

        /// <summary>
        /// Returns the signature errors
        /// </summary>
        public string PluginSignatureErrors
        {
            get
            {
                if (Plugin != null && !Security.PluginSignatureValidator.IsProperlySigned(Plugin))
                {
                    return Security.PluginSignatureValidator.GetSigningErrorMessage(Plugin);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the package is KEY plugin
        /// </summary>
        public bool IsKeyPlugin
        {
            get
            {
                // Support.Lexicon assembly ought to be loaded in the same domain
                // therefore trying to find the type with reflection.
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                // Matches by substring of the full name and takes the first loaded assembly that
                // contains it.
                var assembly = assemblies.FirstOrDefault(ass => ass.FullName.Contains("Support.Lexicon"));
                if (assembly == null)
                {
                    return false;
                }
                var type = assembly.GetType("Support.Lexicon.KeyPluginProjects");
                if (type != null)
                {
                    var method = type.GetMethod("IsKeyPluginDependency");
                    if (method != null)
                    {
                        // Static method called with the package id, or an empty string if there is
                        // none. A non-bool result counts as false.
                        var result = method.Invoke(null, new object[] { PackageInfo?.PackageId ?? string.Empty });
                        if (result is bool)
                        {
                            return (bool)result;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the value indicating whether the package is pre-release
        /// </summary>
        public bool IsPreRelease => PackageInfo.IsPrerelease;

        /// <summary>
        /// Gets a value indicating whether the package is obsolete.
        /// </summary>
        public bool IsObsolete => PackageInfo.PackageTags.HasObsoleteTag;

        /// <summary>
        /// Gets the available updates for the package.
        /// </summary>
        public IEnumerable<PluginPackage> AvailableUpdates => Updates.Select(p => new PluginPackage(p));

        /// <summary>
        /// Gets the package dependecies (including the own one)
        /// </summary>
        public IEnumerable<string> PackageDependecies { get; private set; }

        internal IEnumerable<IPackageInfo> Updates => updates.AsReadOnly();

        /// <summary>
        /// Requires the highest ApplicationBuildVersion among the package and its updates. For
        /// example, installed needs 4.1, an update needs 4.3 and the application is 4.2: CanInstall
        /// is false and the message names 4.3.
        /// </summary>
        private void CheckAvailability()
        {
            // Check if lexicon version is compatible to the package
            // which means lexicon version should be greater than or equal to the minimum lexicon version
            var lexiconMinVersion = updates.Prepend(PackageInfo).Max(p => p.PackageTags.ApplicationBuildVersion);
            CanInstall = RuntimeEnvironment.CurrentApplicationVersion.CompareTo(lexiconMinVersion) >= 0;
            NotAvailableMessage = CanInstall ? string.Empty : $"ACE version {lexiconMinVersion} or above is required in order to use this plug-in";
        }

        private void CheckForUpdates(IPackageInfo package, IEnumerable<IPackageInfo> installedPackages, IEnumerable<IPackageInfo> updateablePackages)
        {
            // The package's own id goes first, so newer versions of the package itself count as
            // updates, along with updates of its installed dependencies.
            PackageDependecies = GetInstalledDependencyIds(package, installedPackages)
                .Prepend(package.PackageId);

            // Retrieve the compatible updates only
            updates = updateablePackages
                .Where(p => PackageDependecies.Contains(p.PackageId, StringComparer.OrdinalIgnoreCase))
                .ToList();

            // Updateable as soon as any feed package id matches, ignoring case.
            State = updates.Any() ? PackageManagement.Package.PackageState.Updateable : PackageManagement.Package.PackageState.Installed;
        }

        /// <summary>
        /// Walks newline-separated dependency lists level by level and follows only ids of
        /// installed packages. A dependency that is not installed ends its branch. Example: A
        /// depends on B and B on C, all installed: the result is B, C.
        /// </summary>
        private IEnumerable<string> GetInstalledDependencyIds(IPackageInfo info, IEnumerable<IPackageInfo> installedPackages)
        {
            var deps = info.PackageDependencies;
            var installedDependencyIds = new List<string>();
            while (!string.IsNullOrEmpty(deps))
            {
                var ids = deps
                        .Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(s => s.Trim())
                        .Distinct()
                        .Where(s => !string.IsNullOrEmpty(s)
                            && !installedDependencyIds.Contains(s)
                            && installedPackages.Any(p => p.PackageId.EqualsIgnoreCase(s)))
                        .ToList();
                // Stops when a round adds no new installed id. Ids already collected are skipped,
                // so cyclic dependencies also end here.
                if (!ids.Any())
                {
                    break;
                }
                installedDependencyIds.AddRange(ids);
                var foundDependencyPackages = installedPackages.Where(p => ids.Contains(p.PackageId, StringComparer.OrdinalIgnoreCase)).ToList();
                // The next round parses the joined dependency lists of the packages just found.
                deps = string.Join(Environment.NewLine, foundDependencyPackages.Select(p => p.PackageDependencies)).Trim();
            }
            return installedDependencyIds;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Plugins;
using NuGet;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// A <see cref="IPackageRepository">package repository</see> that has two repositories;
    /// one is an overlay, basically a cache of versions available, and the second is a source
    /// of those packages. The overlay can remove packages from those packages available; and
    /// the repository will update the local cache until the remove packages are eliminated.
    /// It is assumed there is a locking mechanism around this, so there is no serialization
    /// support around a structured lock. But, there is a safe file access mechanism for updating
    /// the remove.dat file that tracks the removed packages (per assumption that is is more
    /// rarely stored than the packages).
    /// </summary>
    public class OverlayPackageRepository : PackageRepositoryBase, IPackageLookup
    {
        /// <summary>
        /// The name of the file that keeps track of the removed packages
        /// </summary>
        private const string RemoveFileName = "remove.dat";
        /// <summary>
        /// Removal markers are strings: either a bare id, meaning every version of it, or
        /// "id.version", meaning one version. They are compared ignoring case and saved one per
        /// line in remove.dat.
        /// </summary>
        private readonly IPackageRepository underlay;
        private HashSet<string> removedPackageIds;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OverlayPackageRepository" /> class.
        /// </summary>
        /// <param name="cachePath">The cache path.</param>
        /// <param name="underlay">A <see cref="IPackageRepository">package repository</see> of the packages to overly against.</param>
        public OverlayPackageRepository(string cachePath, IPackageRepository underlay)
            : this(new DefaultPackagePathResolver(cachePath), new PhysicalFileSystem(cachePath), underlay)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverlayPackageRepository"/> class.
        /// </summary>
        /// <param name="pathResolver">The path resolver.</param>
        /// <param name="fileSystem">The file system.</param>
        /// <param name="underlay">A <see cref="IPackageRepository">package repository</see> of the packages to overly against.</param>
        public OverlayPackageRepository(IPackagePathResolver pathResolver, IFileSystem fileSystem, IPackageRepository underlay)
        {
            pathResolver.AssertNotNull(nameof(pathResolver));
            fileSystem.AssertNotNull(nameof(fileSystem));
            underlay.AssertNotNull(nameof(underlay));
            FileSystem = fileSystem;
            Resolver = pathResolver;
            this.underlay = underlay;
            // The overlay shares the resolver and file system given here, so it lives in the same
            // folder as remove.dat.
            Overlay = new OptimizedLocalPackageRepository(pathResolver, fileSystem, true);
            // Source comes from Overlay, so Overlay must be assigned before this call. The
            // cachePath argument is not used by LoadRemoved.
            LoadRemoved(Source);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets an enumeration of the packages that are removed from the overlay.
        /// </summary>
        public IEnumerable<string> RemovedPackageIds => removedPackageIds.ToList();

        /// <summary>
        /// Gets the source of this repository (used for logging).
        /// </summary>
        public override string Source => Overlay.Source;

        /// <summary>
        /// Gets the file system access for the overlay.
        /// </summary>
        public IFileSystem FileSystem { get; }

        /// <summary>
        /// Gets the path resolver for the repository.
        /// </summary>
        public IPackagePathResolver Resolver { get; }

        /// <summary>
        /// Gets a flag indicating that this repository supports pre-release packages. A pre-release
        /// package is one that has a <see cref="SemanticVersion">version</see> that has a associated
        /// <see cref="SemanticVersion.SpecialVersion">special version</see>; the value to return will
        /// depend on the plugins allowed in a given environment, but this design does not support such
        /// an environment.
        /// </summary>
        /// <returns>
        /// The flag indicating that this repository supports pre-release versions.
        /// </returns>
        public override bool SupportsPrereleasePackages => underlay.SupportsPrereleasePackages;

        /// <summary>
        /// Gets the overlay <see cref="IPackageRepository">repository</see>.
        /// </summary>
        /// <value>
        /// The overlay.
        /// </value>
        public IPackageRepository Overlay { get; }
        #endregion

        #region Methods

        /// <summary>
        /// Retrieves the packages in this package <see cref="IPackageRepository">repository</see> as an <see cref="IQueryable{IPackage}" />.
        /// </summary>
        /// <returns>
        /// A queryable of <see cref="IPackage" />
        /// </returns>
        public override IQueryable<IPackage> GetPackages()
        {
            // Overlay packages always come first. Underlay packages are hidden when removed or
            // when the same version is already in the overlay, so the overlay copy is kept.
            return Overlay.GetPackages().Concat(underlay.GetPackages().Where(p => !IsRemoved(p.Id, p.Version) && !Overlay.Exists(p.Id, p.Version)));
        }

        /// <summary>
        /// Adds the specified package to this package <see cref="IPackageRepository">repository</see>.
        /// </summary>
        /// <param name="package">The package.</param>
        public override void AddPackage(IPackage package)
        {
            package.AssertNotNull(nameof(package));
            // Only the .nuspec is saved into the overlay cache, not the full package.
            Overlay.PackageSaveMode = PackageSaveModes.Nuspec;
            Overlay.AddPackage(package);
            // model working do not allow downgrades, there would have to be a method to
            // remove the package from the removedPackages first if there was a downgrade
            // case. as this is not expected, the throw will catch it if it were to occur.
            if (removedPackageIds.Any())
            {
                // this logic automatically supports the cleanup of package versions left in
                // removedPackages as the dependency inserted by nuget is removed...we do not
                // want to remove the removedPackages no longer valid (down level packages) as
                // the down level packages do not exist in the overlay or underlay...so removing
                // them is unnecessary...heck, it does not work except in these cases:
                // 1.	Overlay: 1.0.0, Underlay: 1.0.0 and 1.0.1	, so we should remove 1.0.0
                // 2.	Overlay: 1.0.1, Underlay: 1.0.0 and 1.0.1	, so we will go back to the underlay package of 1.0.1
                // 3.	Overlay: <Empty>, Underlay: 1.0.0 and 1.0.1	, so we will go back to the underlay package of 1.0.1
                //
                // the fourth case causes a problem
                // 	Overlay: 1.0.2, Underlay: 1.0.0 and 1.0.1 but we have a problem here as the 1.0.1 is pulled in...
                // this problem is ignored as the plugin is technically in a good state until an nuget update.
                var packageList = new List<string>((from p in package.DependencySets from d in p.Dependencies select d.Id).Distinct()) { package.Id };
                packageList.ForEach(id =>
                {
                    removedPackageIds.Remove(id);
                    // The newest version across both repositories has its "id.version" marker
                    // cleared, so a version that was removed earlier shows again once it is the
                    // latest.
                    var latest = Overlay.FindPackagesById(id).Concat(underlay.FindPackagesById(id)).OrderByDescending(p => p.Version).FirstOrDefault();
                    if (latest != null)
                    {
                        removedPackageIds.Remove(GetPackageString(latest));
                    }
                });
                // update the remove file.
                SaveRemoved();
            }
        }

        /// <summary>
        /// Removes the specified package from this repository.
        /// </summary>
        /// <param name="package">The package.</param>
        public override void RemovePackage(IPackage package)
        {
            package.AssertNotNull(nameof(package));
            if (Overlay.Exists(package.Id, package.Version))
            {
                Overlay.RemovePackage(package);
            }
            // Only versions that still exist in the underlay are marked. A package that is only in
            // the overlay is simply deleted.
            if (underlay.Exists(package.Id, package.Version))
            {
                // this method intentially does not remove packages that are not
                // in the local cache. only packages that are in the underlay need
                // to be set up for removal from the underlay.  this causes the
                // versions of packages in the local repository that have multiple
                // versions to show the version that is correct on the entry node
                // and to show the previous versions on the 
                removedPackageIds.Add(GetPackageString(package));
                SaveRemoved();
            }
        }

        /// <summary>
        /// Determines whether the specified package exists.
        /// </summary>
        /// <param name="packageId">The package identifier.</param>
        /// <param name="version">The version.</param>
        /// <returns>
        /// True, if the package exists, otherwise false.
        /// </returns>
        public bool Exists(string packageId, SemanticVersion version)
        {
            var exists = Overlay.Exists(packageId, version);
            // Overlay wins; the underlay is checked only when the version is not marked as
            // removed.
            if (!exists && !IsRemoved(packageId, version))
            {
                exists = underlay.Exists(packageId, version);
            }
            return exists;
        }

        /// <summary>
        /// Finds the specified package.
        /// </summary>
        /// <param name="packageId">The package identifier.</param>
        /// <param name="version">The version.</param>
        /// <returns>
        /// The package found, or null.
        /// </returns>
        public IPackage FindPackage(string packageId, SemanticVersion version)
        {
            var package = Overlay.FindPackage(packageId, version);
            if (package == null && !IsRemoved(packageId, version))
            {
                package = underlay.FindPackage(packageId, version);
            }
            return package;
        }

        /// <summary>
        /// Finds all packages with the specified identifier.
        /// </summary>
        /// <param name="packageId">The package identifier.</param>
        /// <returns>
        /// The enumeration of packages.
        /// </returns>
        public IEnumerable<IPackage> FindPackagesById(string packageId)
        {
            // Grouping by version keeps the overlay copy when both repositories have the same
            // version, because overlay packages are concatenated first.
            return Overlay.FindPackagesById(packageId)
                .Concat(underlay.FindPackagesById(packageId).Where(p => !IsRemoved(p.Id, p.Version)))
                .GroupBy(p => p.Version)
                .Select(g => g.FirstOrDefault());
        }

        /// <summary>
        /// Notifies the overlay of changes to the underlay, specifically removal
        /// of a package and its associated version.
        /// </summary>
        /// <param name="packageId">The package identifier.</param>
        /// <param name="version">The version.</param>
        public void NotifyUnderlayRemoval(string packageId, SemanticVersion version)
        {
            // The marker is kept while the underlay still has the version, and is cleared once it
            // is gone so remove.dat does not grow with stale entries.
            if (!underlay.Exists(packageId, version))
            {
                removedPackageIds.Remove(GetPackageString(packageId, version));
                SaveRemoved();
            }
        }

        /// <summary>
        /// Determines whether the overlay is in sync with the underlay.
        /// </summary>
        /// <returns>
        /// False if the removal of packages, or the update of packages is required.
        /// </returns>
        public bool IsSynced()
        {
            // this does not handle the case of a hash update to a package...the version would
            // have to be set for latest (after associated packages are installed into the overlay
            // and removed from the underlay. this design does not have a generalized solution
            // for that, so plugins should not be updated.
            if (!Overlay.GetPackages().All(p => underlay.Exists(p.Id, p.Version)))
            {
                return false;
            }
            var newRemovedPackages = underlay.GetPackages().Where(p => IsRemoved(p.Id, p.Version));
            // Markers for packages no longer in the underlay are dropped. The rebuilt set keeps
            // the exact "id.version" form even for entries that had been stored as a bare id.
            removedPackageIds = new HashSet<string>(newRemovedPackages.Select(p => GetPackageString(p)), StringComparer.OrdinalIgnoreCase);
            SaveRemoved();
            return !removedPackageIds.Any();
        }

        /// <summary>
        /// Gets the string representation of a package.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <returns>The id of the package if the version is <see cref="PluginUtility.SemanticNoVersion"/> otherwise the id.version combination.</returns>
        private static string GetPackageString(IPackage package)
        {
            return GetPackageString(package.Id, package.Version);
        }

        /// <summary>
        /// Gets the package string.
        /// </summary>
        /// <param name="packageId">The package identifier.</param>
        /// <param name="version">The version.</param>
        /// <returns>The id of the package if the version is <see cref="PluginUtility.SemanticNoVersion"/> otherwise the id.version combination.</returns>
        private static string GetPackageString(string packageId, SemanticVersion version)
        {
            // SemanticNoVersion maps to the bare id, which IsRemoved treats as covering every
            // version of the package.
            return version != PluginUtility.SemanticNoVersion ? $"{packageId}.{version}" : packageId;
        }

        /// <summary>
        /// Determines whether the package is in the removed packages collection.
        /// </summary>
        /// <param name="packageId">The package identifier.</param>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        private bool IsRemoved(string packageId, SemanticVersion version)
        {
            // Both keys are tested: a bare-id marker hides all versions of the package, while an
            // "id.version" marker hides only that one version.
            return removedPackageIds.Contains(packageId) || removedPackageIds.Contains($"{packageId}.{version}");
        }

        /// <summary>
        /// Loads the removed packages from the cache folder.
        /// </summary>
        /// <param name="cachePath">The cache path.</param>
        private void LoadRemoved(string cachePath)
        {
            var folderPath = Path.Combine(Source, RemoveFileName);
            var values = File.Exists(folderPath) ? File.ReadAllLines(folderPath) : Enumerable.Empty<string>();
            removedPackageIds = new HashSet<string>(values, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Saves the removed packages to the cache folder.
        /// </summary>
        private void SaveRemoved()
        {
            // The file is rewritten in full on every change. RemovedPackageIds gives a copy of the
            // set, so the file holds its state at this moment.
            File.WriteAllLines(Path.Combine(Source, RemoveFileName), RemovedPackageIds);
        }
        #endregion

    }
}

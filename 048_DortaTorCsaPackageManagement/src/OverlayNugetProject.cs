namespace DortaTor.Csa.PackageManagement
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Plugins;
    using NuGet.Common;
    using NuGet.Packaging;
    using NuGet.Packaging.Core;
    using NuGet.ProjectManagement;
    using NuGet.Protocol.Core.Types;

    /// <summary>
    /// Constructs an overlay on top of the underlay project. Has some caching capabilities. 
    /// </summary>
    public class OverlayNugetProject : CsaFolderNugetProject
    {
        /// <summary>
        /// Stored in the cache root; one entry per line, in the form "Id" or "Id.Version".
        /// </summary>
        private const string RemoveFileName = "remove.dat";

        private readonly CsaFolderNugetProject underlay;
        private HashSet<string> removedPackageIds;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverlayNugetProject"/> class.
        /// </summary>
        /// <param name="cachePath">the path to the cache directory.</param>
        /// <param name="underlay">An underlay Nuget project.</param>
        public OverlayNugetProject(string cachePath, CsaFolderNugetProject underlay)
            : base(cachePath)
        {
            ExceptionHelpers.AssertParameterNotNull(underlay, nameof(underlay));

            this.underlay = underlay;

            LoadRemoved(Root);
        }

        /// <summary>Gets the IDs of the removed packages from the cache directory.</summary>
        public IEnumerable<string> RemovedPackageIds => this.removedPackageIds.ToList();

        /// <summary>
        /// Returns all packages in the cache project directory.
        /// </summary>
        /// <returns>An IEnumerable that is sorted by version descending.</returns>
        public IEnumerable<CsaPackageSearchMetadata> GetCachedPackages()
        {
            return base.GetInstalledPackages();
        }

        /// <inheritdoc/>
        public IEnumerable<CsaPackageSearchMetadata> GetCachedPackagesById(string packageId)
        {
            return base.GetInstalledPackagesById(packageId);
        }

        /// <summary>
        /// Gets a collection of installed packages for this project. Unlike the non-overlaid version, this also returns
        /// stock packages that have been installed into the cache directory.
        /// </summary>
        /// <returns>A nonnull collection of installed packages.</returns>
        public override IEnumerable<CsaPackageSearchMetadata> GetInstalledPackages()
        {
            // Cached packages come first, then stock packages not marked removed; the same package
            // can appear once from each side.
            return base.GetInstalledPackages().Concat(underlay.GetInstalledPackages().Where(p => !this.IsRemoved(p.PackageIdentity)));
        }

        /// <inheritdoc/>
        public override IEnumerable<CsaPackageSearchMetadata> GetInstalledPackagesById(string packageId)
        {
            // Grouping by version keeps the first entry per version, so a cached copy hides a
            // stock one of the same version.
            return base.GetInstalledPackagesById(packageId).Concat(underlay.GetInstalledPackagesById(packageId).Where(p => !this.IsRemoved(p.PackageIdentity)))
                .GroupBy(p => p.PackageIdentity.Version)
                .Select(g => g.FirstOrDefault());
        }

        /// <inheritdoc/>
        public override async Task<bool> InstallPackageAsync(
            PackageIdentity packageIdentity,
            DownloadResourceResult downloadResourceResult,
            INuGetProjectContext nuGetProjectContext,
            CancellationToken token)
        {
            // A faulted install reports false instead of rethrowing; the removal list is then left
            // unchanged.
            return await base.InstallPackageAsync(packageIdentity, downloadResourceResult, nuGetProjectContext, token).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    return false;
                }

                // See if we need to remove the entry from the removed list for this package and/or packages that were marked as removed due to this package.
                if (this.removedPackageIds.Any())
                {
                    var packageNamesFromThisPackage = new List<string>();

                    if (downloadResourceResult.PackageReader != null)
                    {
                        // Dependencies are cleared too, so installing a package brings back stock
                        // packages it needs.
                        packageNamesFromThisPackage.AddRange(downloadResourceResult.PackageReader.GetPackageDependencies().SelectMany(d => d.Packages).Select(p => p.Id).Distinct());
                    }

                    packageNamesFromThisPackage.Add(packageIdentity.Id);

                    packageNamesFromThisPackage.ForEach(id =>
                    {
                        this.removedPackageIds.Remove(id);

                        // The second argument here needs to be a stock package, since we're using removedPackageIds as the removal target. 
                        // Thus, no cached package must ever appear twice in the removed packages list.
                        var newestPackageOfSameName = this.GetCachedPackagesById(id).Concat(underlay.GetInstalledPackagesById(id)).OrderByDescending(p => p.PackageIdentity.Version).FirstOrDefault();
                        if (newestPackageOfSameName != null)
                        {
                            // Also drops the "Id.Version" entry for the newest known version,
                            // since bare Id entries alone would not cover versioned marks.
                            this.removedPackageIds.Remove(GetPackageString(newestPackageOfSameName));
                        }
                    });

                    // Saved only when the list was non-empty, avoiding a file write on every
                    // install.
                    this.SaveRemoved();
                }

                return t.Result;
            }, TaskScheduler.Current).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <inheritdoc/>
        public override async Task<bool> UninstallPackageAsync(PackageIdentity packageIdentity, INuGetProjectContext nuGetProjectContext, CancellationToken token)
        {
            return await base.UninstallPackageAsync(packageIdentity, nuGetProjectContext, token).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    return false;
                }

                // Removing a stock package cannot delete it, so it is hidden by recording it in
                // the removal list; true is returned even if the cache held no copy.
                if (this.underlay.PackageExists(packageIdentity))
                {
                    this.removedPackageIds.Add(GetPackageString(packageIdentity));
                    this.SaveRemoved();
                    return true;
                }

                return t.Result;
            }, TaskScheduler.Current).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <inheritdoc/>
        public override bool PackageExists(PackageIdentity packageIdentity)
        {
            bool result = base.PackageExists(packageIdentity);
            
            // The cache is checked first; a removal mark only hides the stock copy, never a cached
            // one.
            if (!result && !this.IsRemoved(packageIdentity))
            {
                result = this.underlay.PackageExists(packageIdentity);
            }

            return result;
        }

        /// <summary>
        /// Removes packages from the removal list if necessary.
        /// </summary>
        /// <param name="packageIdentity">A package's identity.</param>
        public void NotifyUnderlayRemoval(PackageIdentity packageIdentity)
        {
            // The entry is kept while the stock package still exists, so it stays hidden.
            if (!this.underlay.PackageExists(packageIdentity))
            {
                this.removedPackageIds.Remove(GetPackageString(packageIdentity));
                this.SaveRemoved();
            }
        }

        /// <summary>
        /// Checks if both entries are synchonized.
        /// </summary>
        /// <returns>true if synchronized, false otherwise.</returns>
        public bool IsSynced()
        {
            // Any installed package missing from the stock folder means the overlay has drifted.
            if (!this.GetInstalledPackages().All(p => underlay.PackageExists(p.PackageIdentity)))
            {
                return false;
            }

            // Re-populate removed list
            var shouldNotExist = this.underlay.GetInstalledPackages().Where(p => this.IsRemoved(p.PackageIdentity));
            // Entries naming packages no longer in the stock folder are dropped; the file is
            // rewritten either way.
            this.removedPackageIds = new HashSet<string>(shouldNotExist.Select(p => GetPackageString(p)), StringComparer.OrdinalIgnoreCase);
            this.SaveRemoved();

            // Synced only when nothing stock is hidden any more.
            return !this.removedPackageIds.Any();
        }

        private static string GetPackageString(PackageReference package)
        {
            return GetPackageString(package.PackageIdentity);
        }

        private static string GetPackageString(PackageIdentity packageIdentity)
        {
            string id = packageIdentity.Id;
            string version = packageIdentity.HasVersion ? packageIdentity.Version.ToNormalizedString() : null;

            // Versionless packages are keyed by Id alone, e.g. "Foo"; others as "Foo.1.2.0" using
            // the normalized version.
            return !packageIdentity.HasVersion || version == PluginUtility.NoVersionString ? id : id + "." + version;
        }

        private bool IsRemoved(PackageIdentity packageIdentity)
        {
            string packageString = GetPackageString(packageIdentity);
            // Lookup ignores case, since the set is built with OrdinalIgnoreCase.
            return this.removedPackageIds.Contains(packageString);
        }

        private void LoadRemoved(string cachePath)
        {
            string fileName = Path.Combine(this.Root, RemoveFileName);

            // A missing file means nothing is removed; every line, including blanks, becomes an
            // entry.
            var packagesIds = !File.Exists(fileName) ? Enumerable.Empty<string>() : File.ReadAllLines(fileName).AsEnumerable();

            this.removedPackageIds = new HashSet<string>(packagesIds, StringComparer.OrdinalIgnoreCase);
        }

        private void SaveRemoved()
        {
            string fileName = Path.Combine(this.Root, RemoveFileName);

            // Rewrites the whole file from a copy of the set each time.
            File.WriteAllLines(fileName, this.RemovedPackageIds);
        }
    }
}

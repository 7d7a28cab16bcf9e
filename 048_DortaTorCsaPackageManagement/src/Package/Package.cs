/*
 * Wraps NuGet search metadata as package information, with most properties reading straight
 * through to the wrapped metadata. The dependency list and tags are computed once, when the
 * metadata is set. The constructor goes through SetWrappedPackage, so replacing the wrapped
 * package later also refreshes those cached values. ValidateDependencyVersion checks a version
 * against the range the package declares for a named dependency.
 */
using System.Collections.Generic;
using Csa = DortaTor.Csa;
using Nuget = NuGet;

namespace DortaTor.Csa.PackageManagement.Package
{
    using NuGet.Packaging.Core;
    using NuGet.Protocol.Core.Types;
    using System.Linq;
    using DortaTor.Csa.Plugins;
    using System;

    public sealed class Package : DortaTor.Csa.Package.IPackageInfo
    {
        public Package(IPackageSearchMetadata package)
        {
            package.AssertNotNull(nameof(package));
            this.SetWrappedPackage(package);
        }

        public string PackageId => this.WrappedPackage.Identity.Id;
        public string PackageName => this.WrappedPackage.Identity.ToString();
        public string PackageTitle => this.WrappedPackage.Title;
        public string PackageAuthors => this.WrappedPackage.Authors;
        public string PackageCopyright => string.Empty;
        public string PackageReleaseNotes => string.Empty;
        /// <summary>
        /// Versions that are not SemanticVersion instances show PluginUtility.NoVersionString
        /// instead of a version string.
        /// </summary>
        public string SemanticPackageVersion => (this.WrappedPackage.Identity.Version as Nuget.Versioning.SemanticVersion)?.ToNormalizedString() ?? PluginUtility.NoVersionString;
        /// <summary>
        /// A version that is not a SemanticVersion counts as not prerelease.
        /// </summary>
        public bool IsPrerelease => (this.WrappedPackage.Identity.Version as Nuget.Versioning.SemanticVersion)?.IsPrerelease ?? false;
        public string PackageDescription => this.WrappedPackage.Description;
        public string PackageDependencies { get; private set; }
        public string PackagePublished => "{0:MM/dd/yyyy}".FormatCurrent(this.WrappedPackage.Published);

        public Csa.Package.PackageTags PackageTags { get; private set; }

        internal IPackageSearchMetadata WrappedPackage { get; private set; }
        /// <summary>
        /// Flattens every dependency group into one sequence, so the same id can appear more than
        /// once; a null DependencySets gives an empty sequence.
        /// </summary>
        internal IEnumerable<PackageDependency> Dependencies => this.WrappedPackage.DependencySets?.SelectMany(x => x.Packages) ?? Enumerable.Empty<PackageDependency>();



        public bool ValidateDependencyVersion(string dependencyId, string dependencyVersion)
        {
            // Ids are matched case-insensitively and only the first match across all groups is
            // used, so a dependency listed in several groups is checked against its first range
            // only.
            var dependency = this.Dependencies.FirstOrDefault(d => d.Id.EqualsIgnoreCase(dependencyId));

            if (dependency == null)
            {
                return false;
            }

            // An unparseable version is treated as 0.0.0, so "abc" checked against the range
            // [1.0.0, ) fails.
            if (!Nuget.Versioning.NuGetVersion.TryParse(dependencyVersion, out var version))
            {
                version = new Nuget.Versioning.NuGetVersion(0, 0, 0);
            }

            // A dependency without a version range accepts any version.
            return dependency.VersionRange?.Satisfies(version) ?? true;
        }

        internal void SetWrappedPackage(IPackageSearchMetadata wrappedPackage)
        {
            wrappedPackage.AssertNotNull(nameof(wrappedPackage));
            this.WrappedPackage = wrappedPackage;

            // Ids from all groups are trimmed, de-duplicated and joined one per line; two groups
            // that both list "A" give a single "A".
            this.PackageDependencies = string.Join(Environment.NewLine, this.Dependencies.Select(x => x.Id.Trim()).Distinct());

            this.PackageTags = new Csa.Package.PackageTags(this.WrappedPackage.Tags);
        }
    }
}

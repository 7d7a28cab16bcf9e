/*
 * Wraps a NuGet package read from a package source and exposes its metadata as display strings
 * through IPackageInfo. Most properties read the wrapped package each time they are accessed.
 * PackageDependencies and PackageTags are computed once in SetWrappedPackage, so swapping the
 * package through that method keeps them in step with it. ValidateDependencyVersion looks up one
 * dependency id in the flattened dependency sets and checks a version text against its range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NuGet;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// A package of a package source, as the plug-in management shows it.
    /// </summary>
    public sealed class Package : IPackageInfo
    {
        public Package(PackageSource source, IPackage package)
        {
            source.AssertNotNull(nameof(source));
            this.Source = source;
            // Going through SetWrappedPackage rejects a null package and fills the derived
            // dependency and tag properties from the start.
            this.SetWrappedPackage(package);
        }

        /// <summary>
        /// Gets the source that the package was read from.
        /// </summary>
        public PackageSource Source { get; }

        public string PackageId => this.WrappedPackage.Id;

        /// <summary>
        /// For example, id Board.Alpha with version text 1.2.0 gives Board.Alpha.1.2.0.
        /// </summary>
        public string PackageName => $"{this.WrappedPackage.Id}.{this.WrappedPackage.Version}";

        public string PackageTitle => this.WrappedPackage.Title;

        /// <summary>
        /// A package with no author list yields an empty string instead of throwing.
        /// </summary>
        public string PackageAuthors => string.Join(", ", this.WrappedPackage.Authors ?? Enumerable.Empty<string>());

        public string PackageCopyright => this.WrappedPackage.Copyright;

        public string PackageReleaseNotes => this.WrappedPackage.ReleaseNotes;

        public string SemanticPackageVersion => this.WrappedPackage.Version.ToString();

        public Version PackageVersion => this.WrappedPackage.Version.Version;

        public bool IsPrerelease => this.WrappedPackage.IsPreReleaseVersion();

        public string PackageDescription => this.WrappedPackage.Description;

        public string PackageDependencies { get; private set; }

        public string PackagePublished => "{0:MM/dd/yyyy}".FormatCurrent(this.WrappedPackage.Published);

        public PackageTags PackageTags { get; private set; }

        internal IPackage WrappedPackage { get; private set; }

        /// <summary>
        /// Flattens the dependencies of every dependency set; a package without dependency sets
        /// yields an empty sequence.
        /// </summary>
        internal IEnumerable<PackageDependency> Dependencies => this.WrappedPackage.DependencySets?.SelectMany(x => x.Dependencies) ?? Enumerable.Empty<PackageDependency>();

        /// <summary>
        /// Determines whether the given version of a dependency satisfies what this package asks for.
        /// </summary>
        /// <returns>False when the package does not depend on <paramref name="dependencyId"/>.</returns>
        public bool ValidateDependencyVersion(string dependencyId, string dependencyVersion)
        {
            // The id match ignores case, and only the first match is checked if several sets name
            // the same id.
            var dependency = this.Dependencies.FirstOrDefault(d => d.Id.EqualsIgnoreCase(dependencyId));
            if (dependency == null)
            {
                return false;
            }

            if (!SemanticVersion.TryParse(dependencyVersion, out var version))
            {
                // Text that is not a semantic version is checked as 0.0.0.0.
                version = PluginsNoVersion;
            }

            // A dependency that gives no version range accepts any version.
            return dependency.VersionSpec?.Satisfies(version) ?? true;
        }

        internal void SetWrappedPackage(IPackage wrappedPackage)
        {
            wrappedPackage.AssertNotNull(nameof(wrappedPackage));
            this.WrappedPackage = wrappedPackage;
            // Lists each dependency id once, trimmed, one per line.
            this.PackageDependencies = string.Join(Environment.NewLine, this.Dependencies.Select(x => x.Id.Trim()).Distinct());
            this.PackageTags = new PackageTags(wrappedPackage.Tags);
        }

        private static SemanticVersion PluginsNoVersion => Plugins.PluginUtility.SemanticNoVersion;
    }
}

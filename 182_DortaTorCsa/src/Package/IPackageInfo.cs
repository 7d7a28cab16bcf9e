namespace DortaTor.Csa.Package
{
    /// <summary>
    /// Class interface for accessing information that is provided in a package.
    /// </summary>
    /// <remarks>
    /// This interface is intended to be used internally in ACE. Although
    /// its members are public, the interface is not officially a public API. API
    /// compatibility for using this interface externally is not guaranteed.
    /// </remarks>
    public interface IPackageInfo
    {
        /// <summary>
        /// Gets the package id.
        /// </summary>
        string PackageId { get; }

        /// <summary>
        /// Gets the package name.
        /// </summary>
        string PackageName { get; }

        /// <summary>
        /// Gets the package title.
        /// </summary>
        string PackageTitle { get; }

        /// <summary>
        /// Gets the package authors.
        /// </summary>
        string PackageAuthors { get; }

        /// <summary>
        /// Gets the package copyright information.
        /// </summary>
        string PackageCopyright { get; }

        /// <summary>
        /// Gets the package release notes.
        /// </summary>
        string PackageReleaseNotes { get; }

        /// <summary>
        /// Gets the package version in semantic version format.
        /// </summary>
        string SemanticPackageVersion { get; }

        /// <summary>
        /// Gets whether or not this package is a prerelease package.
        /// </summary>
        bool IsPrerelease { get; }

        /// <summary>
        /// Gets the package description.
        /// </summary>
        string PackageDescription { get; }

        /// <summary>
        /// Gets the package dependencies.
        /// </summary>
        string PackageDependencies { get; }

        /// <summary>
        /// Gets the package publication date.
        /// </summary>
        string PackagePublished { get; }

        /// <summary>
        /// Gets the package tags.
        /// </summary>
        PackageTags PackageTags { get; }

        /// <summary>
        /// Returns whether or not the specified <paramref name="dependencyId"/> uses the
        /// specified <paramref name="dependencyVersion"/>.
        /// </summary>
        /// <param name="dependencyId">The dependency id as specified in the package dependency text.</param>
        /// <param name="dependencyVersion">The dependency version.</param>
        /// <returns>Whether or not the specified version is valid.</returns>
        bool ValidateDependencyVersion(string dependencyId, string dependencyVersion);
    }
}

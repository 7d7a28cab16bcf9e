using NuGet;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// Extension methods for <see cref="IPackage" />
    /// </summary>
    public static class PackageExtensions
    {
        /// <summary>
        /// Determines if the package is a release package.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <returns>True if the package has a <see cref="SemanticVersion.SpecialVersion"/> that is a empty string.</returns>
        public static bool IsReleaseVersion(this IPackage package)
        {
            package.AssertNotNull(nameof(package));
            // Version must not be null; a null or empty SpecialVersion counts as a release
            // version.
            return string.IsNullOrEmpty(package.Version.SpecialVersion);
        }

        /// <summary>
        /// Determines if the package is a pre-release package.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <returns>True if the package has a <see cref="SemanticVersion.SpecialVersion"/> that is not a empty string.</returns>
        public static bool IsPreReleaseVersion(this IPackage package)
        {
            package.AssertNotNull(nameof(package));
            return !string.IsNullOrEmpty(package.Version.SpecialVersion);
        }

        /// <summary>
        /// Gets the local directory package name for the specified package.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <returns>The sub-directory that nuget would use for a package with the specified version and id contained within.</returns>
        public static string GetLocalDirectoryName(this IPackage package)
        {
            package.AssertNotNull(nameof(package));
            // For example, id Foo with version 1.2.0 gives "Foo.1.2.0"; this is the same
            // "id.version" form used as the lookup key in InstalledPackageSourceReader.
            return $"{package.Id}.{package.Version}";
        }

    }
}

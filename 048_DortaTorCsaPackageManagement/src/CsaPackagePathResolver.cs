using System;
using System.IO;
using NuGet.Packaging.Core;

namespace DortaTor.Csa.PackageManagement
{
    using System.Linq;
    using DortaTor.Csa.Logging;
    using NuGet.Packaging;
    using NuGet.Versioning;

    /// <summary>
    /// Class to resolve paths of a specific nuget package. This class is immutable.
    /// </summary>
    public class CsaPackagePathResolver : PackagePathResolver
    {
        /// <summary>
        /// A 0.0.0 version marks a package whose manifest carries no version; such packages live in
        /// a folder named by Id alone.
        /// </summary>
        private static readonly NuGetVersion NoVersion = new NuGetVersion(0, 0, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="CsaPackagePathResolver"/> class. 
        /// Basically copied from PackagePathResolver, but we have to override some of the methods below.
        /// </summary>
        /// <param name="root">Root directory of all packages.</param>
        /// <param name="isVersionInName">Whether the version should or should not be part of the directory name.</param>
        public CsaPackagePathResolver(string root, bool isVersionInName = true)
            : base(root, isVersionInName)
        {
        }

        /// <summary>
        /// !The C# plugin architecture does not know packages as such, just plugins. 
        /// Thus, the file path will be the empty string.
        /// </summary>
        /// <param name="packageIdentity">Package for which the path to get.</param>
        public override string GetInstalledPackageFilePath(PackageIdentity packageIdentity)
        {
            // Callers that test for a file path always get an empty string here, so nothing is
            // ever opened as a .nupkg.
            return string.Empty;
        }

        /// <summary> 
        /// Get the path to the package directory root given the package identity.
        /// </summary>
        /// <param name="packageIdentity">Package for which the path to get.</param>
        /// <returns> Path to the directory containing the contents of the package given the path to the directory root.</returns>
        public override string GetInstalledPath(PackageIdentity packageIdentity)
        {
            string manifestPath = GetInstalledManifestFilePath(packageIdentity);
            // A missing manifest yields null rather than the empty string, so callers can test for
            // null alone.
            return (string.IsNullOrEmpty(manifestPath)) ? null : Path.GetDirectoryName(manifestPath);
        }

        /// <summary>
        /// Returns the full path to the installed nuspec file of a package.
        /// If there is no such file, null or an empty string is returned.
        /// </summary>
        /// <param name="packageIdentity">Package for which the nuspec file path to get.</param>
        public string GetInstalledManifestFilePath(PackageIdentity packageIdentity)
        {
            if (packageIdentity == null)
            {
                // Thrown before any lookup, so a null identity never reaches the path builders
                // below.
                throw new ArgumentNullException("packageIdentity");
            }

            string packageNameToMatch = packageIdentity.Id;
            var packageVersion = packageIdentity.Version;
           
            // First, try to locate package directory using two different conventions
            // a. No version information in nuspec file, it may be pack by the command.
            string packageName = (packageIdentity.HasVersion && packageVersion == NoVersion) ? packageNameToMatch : GetPackageDirectoryName(packageIdentity);

            // With isVersionInName true, "Foo" 1.2.0 maps to Root\Foo.1.2.0; with 0.0.0 it maps to
            // Root\Foo.
            string packageDirectory = System.IO.Path.Combine(Root, packageName);

            if (!Directory.Exists(packageDirectory))
            {
                // When the first guess was already the bare Id, retrying it would repeat the same
                // check, so it is skipped and the missing directory is reused below.
                if (packageName != packageNameToMatch)
                {
                    // If that fails, try with package's Id
                    packageDirectory = System.IO.Path.Combine(Root, packageNameToMatch);
                    // Only the first lookup path that is a .nuspec and exists on disk is returned;
                    // null if none matches.
                    if (!Directory.Exists(packageDirectory))
                    {
                        // If we couldn't find the directory at all, we fall back to using the file directly
                        // by listing lookup paths
                        return PackagePathHelper.GetPackageLookupPaths(packageIdentity, this).FirstOrDefault(file => file.EndsWith(PackagingCoreConstants.NuspecExtension, StringComparison.OrdinalIgnoreCase)
                            && File.Exists(file));
                    }
                }
            }

            // If we have found the directory, try to get the nuspec file name. It is not always equals
            // to require '<id>.nuspec', historically it could be different.
            string manifestFileName = GetManifestFileName(packageIdentity);

            // GetFullPath normalizes relative parts of Root so the returned path compares equal to
            // other full paths.
            var manifestFilePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(packageDirectory, manifestFileName));

            if (File.Exists(manifestFilePath))
            {
                return manifestFilePath;
            }

            // If we do not have found the manifest file path using the std._nuget way, try PackageId.Version.nuspec
            manifestFileName = (packageIdentity.Id.ToString() + '.' + packageVersion.ToString() + PackagingCoreConstants.NuspecExtension);
            // For "Foo" 1.2.0 this tries Foo.1.2.0.nuspec in the same directory.
            manifestFilePath = System.IO.Path.GetFullPath(Path.Combine(packageDirectory, manifestFileName));

            if (File.Exists(manifestFilePath))
            {
                return manifestFilePath;
            }

            // If everything failed so far, we did not find the correct manifest file, return an empty string
            TraceLogger.WriteLine($"The nuspec file of the plug-in {packageNameToMatch} version {packageVersion} could not be found!");
            // Empty rather than null here, while the lookup-path fallback above can return null;
            // callers must handle both.
            return string.Empty;
        }
    }
}

using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Plugins;
using NuGet.Protocol.Core.Types;

namespace DortaTor.Csa.PackageManagement.Package
{
    /// <summary>
    /// Represents an installed NuGet package.
    /// </summary>
    internal class InstalledPackage : IInstalledPackage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledPackage"/> class.
        /// </summary>
        /// <param name="package">NuGet package search metadata.</param>
        /// <param name="installPath">Full path to the directory containing the package.</param>
        public InstalledPackage(IPackageSearchMetadata package, string installPath)
        {
            // Both arguments are required, so Package and InstallPath are never null afterwards.
            ExceptionHelpers.AssertParameterNotNull(package, nameof(package));
            ExceptionHelpers.AssertParameterNotNull(installPath, nameof(installPath));
            this.Package = package;
            this.InstallPath = installPath;
        }

        /// <summary>
        /// Gets NuGet package search metadata.
        /// </summary>
        public IPackageSearchMetadata Package { get; }

        /// <summary>
        /// Gets full path to the directory containing the package.
        /// </summary>
        public string InstallPath { get; }
    }
}

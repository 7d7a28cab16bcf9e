namespace DortaTor.Csa.PackageManagement
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DortaTor.Csa.PackageManagement.Plugins;
    using NuGet.Frameworks;
    using NuGet.Packaging;
    using NuGet.Packaging.Core;
    using NuGet.ProjectManagement;

    /// <summary>
    /// A folder of installed plug-ins: one folder per package ("Id.Version", or "Id" for a
    /// versionless one) that holds its nuspec and its files, no .nupkg.
    /// </summary>
    public class CsaFolderNugetProject : FolderNuGetProject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CsaFolderNugetProject"/> class.
        /// </summary>
        /// <param name="root">The plug-in folder.</param>
        public CsaFolderNugetProject(string root)
            : base(root, new CsaPackagePathResolver(root))
        {
        }

        /// <summary>
        /// Returns all packages installed in the folder.
        /// </summary>
        /// <returns>An IEnumerable that is sorted by version descending.</returns>
        public virtual IEnumerable<CsaPackageSearchMetadata> GetInstalledPackages()
        {
            if (!Directory.Exists(this.Root))
            {
                return Enumerable.Empty<CsaPackageSearchMetadata>();
            }

            return new NugetPluginFolderInfoFactory().CreateFolderInfos(this.Root)
                .Where(info => !string.IsNullOrEmpty(info.NuspecPath))
                .Select(info => new CsaNuspecReader(info))
                .Select(reader => new CsaPackageSearchMetadata(reader.GetIdentity(), NuGetFramework.AnyFramework, reader))
                .OrderByDescending(p => p.PackageIdentity.Version)
                .ToList();
        }

        /// <summary>
        /// Returns the installed versions of a package.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <returns>An IEnumerable that is sorted by version descending.</returns>
        public virtual IEnumerable<CsaPackageSearchMetadata> GetInstalledPackagesById(string packageId)
        {
            return this.GetInstalledPackages().Where(p => p.PackageIdentity.Id.EqualsIgnoreCase(packageId));
        }

        /// <inheritdoc/>
        public override Task<IEnumerable<PackageReference>> GetInstalledPackagesAsync(CancellationToken token)
        {
            return Task.FromResult(this.GetInstalledPackages().Cast<PackageReference>());
        }

        /// <summary>
        /// Tells whether the package's nuspec is in the folder.
        /// </summary>
        public override bool PackageExists(PackageIdentity packageIdentity)
        {
            return !string.IsNullOrEmpty(((CsaPackagePathResolver)this.PackagePathResolver).GetInstalledManifestFilePath(packageIdentity));
        }
    }
}

/*
 * Pairs a package id with the location of its license. The location is either given directly or
 * taken from NuGet metadata, where a file license is resolved under the package's install folder.
 */
namespace DortaTor.Csa.PackageManagement.Package
{
    using System;
    using System.IO;
    using DortaTor.Csa.Package;
    using DortaTor.Csa.Exceptions;
    using NuGet.Protocol.Core.Types;

    public class PackageLicense : IPackageLicense
    {
        public PackageLicense(string packageId, Uri licenseUri)
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty(packageId, nameof(packageId));
            ExceptionHelpers.AssertParameterNotNull(licenseUri, nameof(licenseUri));

            this.Id = packageId;
            this.LicenseUri = licenseUri;
        }

        internal PackageLicense(IPackageSearchMetadata package, string installPath)
        {
            if (package.LicenseUrl == null)
            {
                throw new ArgumentException("Package does not have a license");
            }

            this.Id = package.Identity.Id;

            // The leading slash is stripped so that Path.Combine keeps installPath instead of
            // returning the rooted license path alone; remote URLs are used unchanged.
            this.LicenseUri = package.LicenseUrl.IsFile 
                ? new Uri("file://" + Path.Combine(installPath, package.LicenseUrl.LocalPath.TrimStart('/')))
                : package.LicenseUrl;
        }

        public string Id { get; private set; }

        public Uri LicenseUri { get; private set; }
    }
}

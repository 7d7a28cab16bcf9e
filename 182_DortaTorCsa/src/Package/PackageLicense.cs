using System;
using NuGet;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// Data that represents a license for a <see cref="PackageViewModel">package</see>.
    /// </summary>
    /// <seealso cref="IPackageLicense">package license interface</seealso>
    public class PackageLicense : IPackageLicense
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PackageLicense"/> class.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="installPath">The install path.</param>
        /// <exception cref="ArgumentException">Package does not have a license</exception>
        public PackageLicense(IPackage package, string installPath)
        {
            // A null package throws NullReferenceException here, not ArgumentException.
            if (package.LicenseUrl == null)
            {
                throw new ArgumentException("Package does not have a license");
            }
            Id = package.Id;
            // A file license URL is rebuilt by joining installPath and the local path as plain
            // strings. installPath must therefore end where the license's LocalPath starts,
            // because no separator is added between them.
            LicenseUri = package.LicenseUrl.IsFile ? new Uri("file://" + installPath + package.LicenseUrl.LocalPath) : package.LicenseUrl;
        }

        /// <summary>
        /// Gets the identifier of the package associated with this license.
        /// </summary>
        /// <value>
        /// The identifier : the id of the associated <see cref="PackageViewModel">package</see>.
        /// </value>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the URI resource that describes the license.
        /// </summary>
        /// <value>
        /// The license URI : the license url of the associated <see cref="PackageViewModel">package</see>.
        /// </value>
        public Uri LicenseUri { get; private set; }

    }
}

/*
 * Orders and equates package search metadata by package identity alone, ignoring every other
 * field. Compare, Equals and GetHashCode share one identity comparer, so sorting and hashing
 * agree.
 */
namespace DortaTor.Csa.PackageManagement
{
    using System.Collections.Generic;
    using NuGet.Packaging.Core;
    using NuGet.Protocol.Core.Types;

    internal class PackageSearchMetadataComparer : IEqualityComparer<IPackageSearchMetadata>, IComparer<IPackageSearchMetadata>
    {
        /// <summary>
        /// VersionReleaseMetadata compares build metadata too, so 1.0.0+a and 1.0.0+b count as
        /// different. One shared static instance serves all comparer instances.
        /// </summary>
        private static PackageIdentityComparer packageIdentityComparer = new PackageIdentityComparer(NuGet.Versioning.VersionComparison.VersionReleaseMetadata);

        /// <inheritdoc/>
        public int Compare(IPackageSearchMetadata x, IPackageSearchMetadata y)
        {
            return packageIdentityComparer.Compare(x.Identity, y.Identity);
        }

        /// <inheritdoc/>
        public bool Equals(IPackageSearchMetadata x, IPackageSearchMetadata y)
        {
            return packageIdentityComparer.Equals(x.Identity, y.Identity);
        }

        /// <inheritdoc/>
        public int GetHashCode(IPackageSearchMetadata obj)
        {
            return packageIdentityComparer.GetHashCode(obj.Identity);
        }
    }
}

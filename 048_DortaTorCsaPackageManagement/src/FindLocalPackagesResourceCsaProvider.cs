using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DortaTor.Csa.PackageManagement.Package;
using NuGet.Configuration;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;

namespace DortaTor.Csa.PackageManagement
{
    /// <summary>
    /// Allows us to provide another type of resource so that we can resolve the FindLocalPackagesResource.
    /// </summary>
    public class FindLocalPackagesResourceCsaProvider : ResourceProvider
    {
        /// <summary>
        /// One resource per source, so each folder is scanned once per provider and reused across
        /// calls.
        /// </summary>
        private readonly ConcurrentDictionary<PackageSource, FindLocalPackagesResourceCsa> cache = new ConcurrentDictionary<PackageSource, FindLocalPackagesResourceCsa>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FindLocalPackagesResourceCsaProvider"/> class.
        /// </summary>
        public FindLocalPackagesResourceCsaProvider()
            : base(typeof(FindLocalPackagesResource), "FindLocalPackagesResourceCsaProvider", "First")
        {
        }

        /// <inheritdoc/>
        public override Task<Tuple<bool, INuGetResource>> TryCreate(SourceRepository source, CancellationToken token)
        {
            FindLocalPackagesResource result = null;

            // We mus be careful to only initialize the provider for the CsaPackageSource. Otherwise all sources will benefit from this provider and we are ruling out global or local feeds.
            if (source.PackageSource is CsaPackageSource)
            {
                result = this.cache.GetOrAdd(source.PackageSource, (packageSource) => new FindLocalPackagesResourceCsa(packageSource.Source));
            }

            // A false result lets NuGet fall back to its own providers for every other source.
            return Task.FromResult(new Tuple<bool, INuGetResource>(result != null, result));
        }
    }
}

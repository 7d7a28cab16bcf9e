namespace DortaTor.Csa.PackageManagement.Package
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using NuGet.Common;
    using NuGet.Protocol.Core.Types;

    /// <summary>
    /// Reads the packages that a package source offers (a folder, an extracted zip or a NuGet feed).
    /// </summary>
    internal class FeedPackageSourceReader : PackageSourceReader
    {
        private readonly bool includePrerelease;

        public FeedPackageSourceReader(CsaPackageSource source, bool includePrerelease)
            : base(source)
        {
            this.includePrerelease = includePrerelease;
            // The credentials of an authenticated feed go with every request to it.
            source.Credentials = source.CreateCredential();
        }

        public SourceRepository Repository => new SourceRepository(this.Source, NuGet.Protocol.Core.Types.Repository.Provider.GetCoreV3());

        protected override async Task<IEnumerable<IPackageSearchMetadata>> DoReadRepository()
        {
            var search = await this.Repository.GetResourceAsync<PackageSearchResource>(this.CancelToken.Token).ConfigureAwait(false);
            return await search.SearchAsync(string.Empty, new SearchFilter(this.includePrerelease), 0, int.MaxValue, NullLogger.Instance, this.CancelToken.Token).ConfigureAwait(false);
        }
    }
}

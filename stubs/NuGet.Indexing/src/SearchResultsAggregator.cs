// Stand-in for the NuGet.Indexing assembly, which no registry here serves: only the members that the
// plug-in installer calls. It merges the search results of several sources into one entry per
// package id (the newest version) and keeps them in the order of the best match to the query.
namespace NuGet.Indexing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using NuGet.Protocol.Core.Types;

    /// <summary>Orders merged search results by how well they match the query.</summary>
    public class RelevanceSearchResultsIndexer
    {
        /// <summary>
        /// Ranks the entries: an id that starts with a query term first, then an id that contains one,
        /// then the rest; ties keep their order.
        /// </summary>
        public IEnumerable<IPackageSearchMetadata> Rank(string queryString, IEnumerable<IPackageSearchMetadata> entries)
        {
            var terms = (queryString ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return entries.OrderBy(e => terms.Any(t => e.Identity.Id.StartsWith(t, StringComparison.OrdinalIgnoreCase)) ? 0
                : terms.Any(t => e.Identity.Id.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0) ? 1 : 2);
        }
    }

    /// <summary>Merges two search entries of one package id.</summary>
    public class PackageSearchMetadataSplicer
    {
        /// <summary>Returns the entry of the newer version; on equal versions the first.</summary>
        public IPackageSearchMetadata MergeEntries(IPackageSearchMetadata lhs, IPackageSearchMetadata rhs)
        {
            return rhs.Identity.Version > lhs.Identity.Version ? rhs : lhs;
        }
    }

    /// <summary>Aggregates the search results of several sources.</summary>
    public class SearchResultsAggregator
    {
        private readonly RelevanceSearchResultsIndexer indexer;
        private readonly PackageSearchMetadataSplicer splicer;

        public SearchResultsAggregator(RelevanceSearchResultsIndexer indexer, PackageSearchMetadataSplicer splicer)
        {
            this.indexer = indexer ?? throw new ArgumentNullException(nameof(indexer));
            this.splicer = splicer ?? throw new ArgumentNullException(nameof(splicer));
        }

        public Task<IEnumerable<IPackageSearchMetadata>> AggregateAsync(string queryString, params IEnumerable<IPackageSearchMetadata>[] results)
        {
            var merged = results.Where(r => r != null).SelectMany(r => r)
                .GroupBy(e => e.Identity.Id, StringComparer.OrdinalIgnoreCase)
                .Select(g => g.Aggregate(this.splicer.MergeEntries))
                .ToList();
            return Task.FromResult(this.indexer.Rank(queryString, merged));
        }
    }
}

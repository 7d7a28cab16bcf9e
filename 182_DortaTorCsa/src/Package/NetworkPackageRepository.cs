using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Logging;
using NuGet;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// This is a simple package repository that enumerates packages
    /// that are in a network folder that is laid out per the form
    /// repository:\id\version\*.nupkg. It is intended to be the
    /// repository to mimic the installed packages in the plug-in
    /// folder or the nuget package cache.
    /// </summary>
    internal class NetworkPackageRepository : LazyLocalPackageRepository
    {
        /// <summary>
        /// This lock guards packageCache. AvailablePackages is an iterator that holds this lock
        /// until its enumeration finishes or is disposed.
        /// </summary>
        private readonly object lockObject = new object();
        private List<IPackage> packageCache;
        /// <summary>
        /// Set by CancelQuery, and reset each time an enumeration starts, so a cancel only stops
        /// the enumeration running at that moment.
        /// </summary>
        ManualResetEventSlim cancelEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkPackageRepository" /> class.
        /// </summary>
        /// <param name="root">The root.</param>
        public NetworkPackageRepository(string root)
            : base(root)
        {
            // This check runs after the base constructor, so a missing folder is caught here only
            // if the base accepts it.
            root.AssertDirectoryExists("path");
        }

        /// <summary>
        /// Clears the cache so the next enumeration restarts fresh.
        /// </summary>
        public void ClearCache()
        {
            lock (lockObject)
            {
                packageCache = null;
            }
        }

        /// <summary>
        /// Cancels the current query.
        /// </summary>
        public void CancelQuery()
        {
            cancelEvent.Set();
        }

        /// <summary>
        /// Retrieves the packages in this package repository as an <see cref="IQueryable`1" />
        /// </summary>
        /// <returns>
        /// A queryable of <see cref="T:NuGet.IPackage" />
        /// </returns>
        public override IQueryable<IPackage> GetPackages()
        {
            return AvailablePackages().AsQueryable();
        }

        private IEnumerable<IPackage> AvailablePackages()
        {
            lock (lockObject)
            {
                // Resetting here drops a cancel that came before this enumeration began.
                cancelEvent.Reset();
                // we will hit this query multiple times, so the work should be done once,
                // pull the values out and memoize the results. after the work is done we'll
                // return the memoized results.
                if (packageCache != null)
                {
                    foreach (var package in packageCache)
                    {
                        yield return package;
                    }
                    yield break;
                }
                var watch = Stopwatch.StartNew();
                TraceLogger.WriteLine("NetworkPackageRepository is building package list");
                // The cache is assigned only after it is completely filled. If the enumeration is
                // cancelled or stopped early, nothing is cached and the next call builds the list again.
                var packages = new List<IPackage>();
                foreach (var file in Directory.GetDirectories(Source, "*", SearchOption.TopDirectoryOnly))
                {
                    var id = Path.GetFileName(file);
                    var paths = from f in Directory.GetDirectories(file, "*", SearchOption.TopDirectoryOnly)
                                let v = ParseVersionOrNull(Path.GetFileName(f))
                                where v != null
                                select v;
                    var versions = paths.OrderByDescending(v => v);
                    var latest = new List<SemanticVersion>();
                    // at the moment there is nothing that is considered prerelease...but should the
                    // design change, the above ordering will set up this determination to just work.
                    versions.FirstOrDefault(v => string.IsNullOrEmpty(v.SpecialVersion)).RunIfNotNull(v => latest.Add(v));
                    versions.FirstOrDefault(v => !string.IsNullOrEmpty(v.SpecialVersion)).RunIfNotNull(v => latest.Add(v));
                    foreach (var package in latest.Select(v => FindPackage(id, v)).Where(p => p != null))
                    {
                        packages.Add(package);
                        yield return package;
                        // Cancel is checked after each yield, so the package already yielded has
                        // reached the caller.
                        if (cancelEvent.IsSet)
                        {
                            break;
                        }
                    }
                    if (cancelEvent.IsSet)
                    {
                        TraceLogger.WriteLine("NetworkPackageRepository aborted query");
                        break;
                    }
                }
                watch.Stop();
                if (!cancelEvent.IsSet)
                {
                    packageCache = packages;
                }
                TraceLogger.WriteLine("NetworkPackageRepository built package list in {0}", watch.Elapsed);
            }
        }

        private static SemanticVersion ParseVersionOrNull(string name)
        {
            SemanticVersion version;
            return SemanticVersion.TryParse(name, out version) ? version : null;
        }
   }
}

/*
 * Answers NuGet's local-folder package queries by scanning a root directory once for nuspec files
 * and serving every lookup from that snapshot. The scan runs lazily on the first query. Two more
 * lazy dictionaries, keyed by identity and by nuspec file URI, are built from the same scanned
 * list, so any lookup triggers the scan first. Packages added to or removed from the folder
 * afterwards are not seen by the same instance.
 */
namespace DortaTor.Csa.PackageManagement
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Logging;
    using NuGet.Common;
    using NuGet.Packaging;
    using NuGet.Packaging.Core;
    using NuGet.Protocol;

    /// <summary>
    /// A source resource for finding .nupkg's in a local folder.
    /// </summary>
    public class FindLocalPackagesResourceCsa : FindLocalPackagesResource
    {
        /// <summary>
        /// Holds the scanned packages in file enumeration order; it is the source for both indexes
        /// below.
        /// </summary>
        private readonly Lazy<IReadOnlyList<LocalPackageInfo>> packages;
        private readonly Lazy<Dictionary<PackageIdentity, LocalPackageInfo>> index;
        private readonly Lazy<Dictionary<Uri, LocalPackageInfo>> pathIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="FindLocalPackagesResourceCsa"/> class.
        /// </summary>
        /// <param name="root">The root path.</param>
        public FindLocalPackagesResourceCsa(string root)
        {
            ExceptionHelpers.AssertStringNotNullOrEmpty(root, nameof(root));

            this.Root = root;
            // Nothing touches the disk here. Each index receives the Lazy itself, so whichever is
            // read first forces the scan.
            this.packages = new Lazy<IReadOnlyList<LocalPackageInfo>>(() => GetPackagesCore(root));
            this.index = new Lazy<Dictionary<PackageIdentity, LocalPackageInfo>>(() => GetIndex(this.packages));
            this.pathIndex = new Lazy<Dictionary<Uri, LocalPackageInfo>>(() => GetPathIndex(this.packages));
        }

        /// <inheritdoc/>
        public override IEnumerable<LocalPackageInfo> FindPackagesById(string id, ILogger logger, CancellationToken token)
        {
            // Ids match case-insensitively, e.g. "foo" finds "Foo". The result is copied to an
            // array, so enumerating it later does not rerun the filter.
            return this.packages.Value.Where((package) => StringComparer.OrdinalIgnoreCase.Equals(id, package.Identity.Id)).ToArray();
        }

        /// <inheritdoc/>
        public override LocalPackageInfo GetPackage(Uri path, ILogger logger, CancellationToken token)
        {
            // Only the URI of a nuspec file matches, because the path index is keyed by that file
            // and not by its folder; a miss returns null.
            this.pathIndex.Value.TryGetValue(path, out LocalPackageInfo result);
            return result;
        }

        /// <inheritdoc/>
        public override LocalPackageInfo GetPackage(PackageIdentity identity, ILogger logger, CancellationToken token)
        {
            this.index.Value.TryGetValue(identity, out LocalPackageInfo result);
            return result;
        }

        /// <inheritdoc/>
        public override IEnumerable<LocalPackageInfo> GetPackages(ILogger logger, CancellationToken token)
        {
            return this.packages.Value;
        }

        /// <inheritdoc/>
        public override bool Exists(PackageIdentity identity, ILogger logger, CancellationToken token)
        {
            return this.index.Value.ContainsKey(identity);
        }

        private static Dictionary<PackageIdentity, LocalPackageInfo> GetIndex(Lazy<IReadOnlyList<LocalPackageInfo>> packages)
        {
            var index = new Dictionary<PackageIdentity, LocalPackageInfo>();

            foreach (var package in packages.Value)
            {
                // When two nuspec files give the same identity, the first one scanned is kept and
                // later ones are skipped without notice.
                if (!index.ContainsKey(package.Identity))
                {
                    index.Add(package.Identity, package);
                }
            }

            return index;
        }

        private static Dictionary<Uri, LocalPackageInfo> GetPathIndex(Lazy<IReadOnlyList<LocalPackageInfo>> packages)
        {
            var index = new Dictionary<Uri, LocalPackageInfo>();

            foreach (var package in packages.Value)
            {
                var uri = UriUtility.CreateSourceUri(package.Path, UriKind.Absolute);

                if (!index.ContainsKey(uri))
                {
                    index.Add(uri, package);
                }
            }

            return index;
        }

        private static IReadOnlyList<LocalPackageInfo> GetPackagesCore(string root)
        {
            var results = new List<LocalPackageInfo>();

            var rootDirectory = LocalFolderUtility.GetAndVerifyRootDirectory(root);

            // A missing root yields an empty list rather than an error, and that empty result
            // stays cached.
            if (!rootDirectory.Exists)
            {
                return results;
            }

            // Search for nuspec files and only keep files that are (packageId)\(version)\(packageId).nuspec            
            if (!rootDirectory.TryGetFiles("*" + PackagingCoreConstants.NuspecExtension, SearchOption.AllDirectories, out var files))
            {
                return results;
            }

            foreach (var nuspecFile in files)
            {
                // Keeps only nuspec files whose folder sits directly under the root.
                // root\Foo\Foo.nuspec is kept, while root\Foo.nuspec and root\Foo\1.0\Foo.nuspec
                // are skipped.
                if (!nuspecFile.Directory.Parent.FullName.EqualsIgnoreCase(rootDirectory.FullName))
                {
                    continue;
                }

                try
                {
                    var nuspecReader = new CsaNuspecReader(nuspecFile.FullName);
                    // The already parsed reader is reused for the lazy nuspec, and the package
                    // reader opens the nuspec's folder. The time recorded is the scan time, not
                    // the file's.
                    var result = new LocalPackageInfo(
                       nuspecReader.GetIdentity(),
                       nuspecFile.FullName,
                       DateTime.UtcNow,
                       new Lazy<NuspecReader>(() => nuspecReader),
                       () => new PackageFolderReader(nuspecFile.DirectoryName));

                    results.Add(result);
                }
                catch (Exception ex)
                {
                    // A nuspec that fails to parse is logged and skipped, so one bad file does not
                    // abort the whole scan.
                    TraceLogger.WriteLine($"An error occurred while attempting to read nuspec file {nuspecFile.Name}. Error details:\n{ex}");
                }
            }

            return results;
        }

        private static PackageReaderBase GetPackage(DirectoryInfo root, string name)
        {
            var path = System.IO.Path.Combine(root.FullName, name);
            return new PackageFolderReader(path);
        }
    }
}

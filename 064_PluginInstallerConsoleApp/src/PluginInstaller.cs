/*
 * Finds plug-in packages in the given source folders and installs them into one folder, along with
 * their dependencies. It searches all sources in parallel for ids starting with the fixed prefixes
 * and merges the results. Each package not already present in the same or a newer version is
 * previewed, and the preview actions are pooled. All pooled actions are then executed in one call.
 * Any failure is printed, sets the shared returnCode to -1 and lets the run go on, while NuGet
 * trace output goes to a log file for the duration of the call.
 */
using DortaTor.Csa;
using DortaTor.Csa.PackageManagement;
using DortaTor.Csa.PackageManagement.Package;
using NuGet.Common;
using NuGet.Configuration;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.PackageManagement;
using NuGet.Protocol.Core.Types;
using NuGet.Resolver;
using NuGet.Versioning;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using static DortaTor.Csa.ApplicationDataPathSettings;

namespace PluginInstallerConsoleApp
{
    class PluginInstaller
    {
        /// <summary>
        /// These prefixes serve twice: joined with spaces they form the search text, and they
        /// filter results by case-insensitive id start.
        /// </summary>
        private readonly string[] pluginPrefixes = new[] { "Board.", "Chip.", "Hardware.", "Support.", "Vector." };
        /// <summary>
        /// Starts at 0, and failures in SetPermissions, previewing or executing set it to -1;
        /// nothing in this class sets it back to 0.
        /// </summary>
        private int returnCode;
        /// <summary>
        /// Feeds the search filter, the result filter and the resolution context, so pre-release
        /// versions are found and may be installed.
        /// </summary>
        bool preRelease = true;

        /// <summary>
        /// Returns 0 when every step succeeded, otherwise -1.
        /// </summary>
        public async Task<int> InstallPluginAsync(string[] packageSourcePaths, string packageInstallPath)
        {
            packageInstallPath = Path.GetFullPath(packageInstallPath);
            // A permission failure does not stop the install; it only marks the result as failed.
            SetPermissions(packageInstallPath);

            // File.Create replaces the log of any earlier run; the finally block below detaches
            // and disposes this listener.
            var TraceListener = new TextWriterTraceListener(File.Create(TempDataFolder + @"NuGetPluginInstaller.log"));
            Trace.Listeners.Add(TraceListener);
            try
            {

            // Each source uses its absolute path as location and the argument as given as its
            // name.
            var availableSources = packageSourcePaths.Select((s) => new CsaPackageSource(Path.GetFullPath(s), s)).ToList();
            var currentSources = new PackageSourceProvider(NullSettings.Instance, availableSources);
            var repositoryProvider = new SourceRepositoryProvider(currentSources, Repository.Provider.GetCoreV3());
            // Made from the sources themselves: NuGet's provider drops sources handed in as defaults when it runs on Mono.
            var repositories = availableSources.Select(repositoryProvider.CreateRepository).ToList();
            var logger = new PluginInstallerLogger();
            // With the prefixes above this is "Board. Chip. Hardware. Support. Vector.".
            var search = string.Join(" ", pluginPrefixes);

            // All repositories are searched at once, and one without a search resource contributes
            // an empty sequence rather than null.
            var result = await Task.WhenAll(repositories.Select(repo =>
                repo.GetResourceAsync<PackageSearchResource>().ContinueWith(async t =>
                    await (t.Result?.SearchAsync(search, new SearchFilter(preRelease), 0, int.MaxValue, logger, CancellationToken.None)
                    ?? Task.FromResult(Enumerable.Empty<IPackageSearchMetadata>())).ConfigureAwait(false), TaskScheduler.Current).Unwrap())).ConfigureAwait(false);

            // The merged hits are narrowed to prefixed ids and sorted by id, so packages are
            // previewed in alphabetical order.
            var packages = (await new NuGet.Indexing.SearchResultsAggregator(new NuGet.Indexing.RelevanceSearchResultsIndexer(), new NuGet.Indexing.PackageSearchMetadataSplicer()).AggregateAsync(search, result).ConfigureAwait(false))
                .Where(r => pluginPrefixes.Any(prefix => r.Identity.Id.StartsWithOrdinal(prefix, true)) && (preRelease || !r.Identity.Version.IsPrerelease)).OrderBy(r => r.Identity.Id);

            var manager = new NuGetPackageManager(repositoryProvider, NullSettings.Instance, packageInstallPath);
            // Gives the manager a view of the install folder with an added local-package resource,
            // so installed packages can be read from it.
            manager.PackagesFolderSourceRepository = new SourceRepository(new CsaPackageSource(packageInstallPath, "Installed Plug-ins"), Enumerable.Append(Repository.Provider.GetCoreV3(), new Lazy<INuGetResourceProvider>(() => new FindLocalPackagesResourceCsaProvider())));
            var projectContext = new CsaNugetProjectContext(logger);
            // Highest picks the highest allowed dependency versions, and unlisted packages are not
            // included.
            var resolutionContext = new ResolutionContext(DependencyBehavior.Highest, preRelease, false, VersionConstraints.None);
            var nugetProject = new CsaFolderNugetProject(packageInstallPath);
            // Pools actions across packages, so one that several previews produce, such as a
            // shared dependency, is kept once as the comparer judges it.
            var actions = new HashSet<NuGetProjectAction>(new NuGetProjectActionComparer());

            foreach (var package in packages)
            {
                try
                {
                    // Skip packages already installed in the same or a newer version
                    if (nugetProject.GetInstalledPackagesById(package.Identity.Id).Any(pkg => pkg.Identity.Version >= package.Identity.Version)) continue;

                    // Only plans actions; nothing is written to the folder until the execution
                    // step below.
                    var packageActions = await manager.PreviewInstallPackageAsync(nugetProject, package.Identity, resolutionContext, projectContext, repositories,
                                Enumerable.Empty<SourceRepository>(), CancellationToken.None).ConfigureAwait(false);
                    if (packageActions == null) continue;

                    packageActions.ForEach((a) => actions.Add(a));
                }
                catch (Exception e)
                {
                    // One package failing is reported and the loop goes on with the rest.
                    System.Console.WriteLine(string.Format("Error installing package {0}.", package.Identity));
                    System.Console.WriteLine(e);
                    returnCode = -1;
                }
            };
            try
            {
                // Every pooled action runs in this single call.
                await manager.ExecuteNuGetProjectActionsAsync(nugetProject, actions, projectContext, resolutionContext.SourceCacheContext, CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error executing installer actions.");
                System.Console.WriteLine(e);
                returnCode = -1;
            }
            // Flushes so buffered trace output reaches the log file before the listener is
            // removed.
            Trace.Flush();
            return returnCode;
            }
            finally
            {
                Trace.Listeners.Remove(TraceListener);
                TraceListener.Dispose();
            }
        }

        /// <summary>
        /// Grants authenticated users full control of the folder, and any exception is caught,
        /// printed and recorded as -1.
        /// </summary>
        private void SetPermissions(string folderPath)
        {
            try
            {
                var dirInfo = new DirectoryInfo(folderPath);
                // Grant authenticated users
                dirInfo.GrantRights(FileSystemRights.FullControl, WellKnownSidType.AuthenticatedUserSid, false, true, true);
                // Create a ace.accessinfo file to ensure the user further inherits permissions
                using (File.Open(Path.Combine(folderPath, @"ace.accessinfo"), FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read)) { };
            }
            catch
            {
                System.Console.WriteLine("Failed to set permissions on folder {0}", folderPath);
                returnCode = -1;
            };
        }
    }
}

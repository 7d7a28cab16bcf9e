// Stand-in for the NuGet.PackageManagement assembly (namespace NuGet.PackageManagement), which no
// registry here serves: only the members that the plug-in installer calls. Dependencies are found
// through the served NuGet.Protocol resources and resolved by the served NuGet.Resolver; packages
// are fetched with the sources' download resources and extracted by the project.
namespace NuGet.PackageManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using NuGet.Common;
    using NuGet.Configuration;
    using NuGet.Packaging;
    using NuGet.Packaging.Core;
    using NuGet.ProjectManagement;
    using NuGet.Protocol;
    using NuGet.Protocol.Core.Types;
    using NuGet.Resolver;

    [Flags]
    public enum VersionConstraints
    {
        None = 0,
        ExactMajor = 1,
        ExactMinor = 2,
        ExactPatch = 4,
        ExactRelease = 8
    }

    public enum NuGetProjectActionType
    {
        Install,
        Uninstall
    }

    /// <summary>Options of a dependency resolution.</summary>
    public class ResolutionContext
    {
        public ResolutionContext(DependencyBehavior dependencyBehavior, bool includePrelease, bool includeUnlisted, VersionConstraints versionConstraints)
        {
            this.DependencyBehavior = dependencyBehavior;
            this.IncludePrerelease = includePrelease;
            this.IncludeUnlisted = includeUnlisted;
            this.VersionConstraints = versionConstraints;
        }

        public DependencyBehavior DependencyBehavior { get; }

        public bool IncludePrerelease { get; }

        public bool IncludeUnlisted { get; }

        /// <summary>
        /// The manager in this stub stores this value but never reads it, so it does not limit the
        /// versions chosen; NuGet's resolution uses it to hold parts of an installed version fixed
        /// when updating.
        /// </summary>
        public VersionConstraints VersionConstraints { get; }

        public SourceCacheContext SourceCacheContext { get; set; } = new SourceCacheContext();
    }

    /// <summary>One step of an install: add or remove one package.</summary>
    public class NuGetProjectAction
    {
        private NuGetProjectAction(PackageIdentity packageIdentity, NuGetProjectActionType type, SourceRepository sourceRepository)
        {
            this.PackageIdentity = packageIdentity ?? throw new ArgumentNullException(nameof(packageIdentity));
            this.NuGetProjectActionType = type;
            this.SourceRepository = sourceRepository;
        }

        public PackageIdentity PackageIdentity { get; }

        public NuGetProjectActionType NuGetProjectActionType { get; }

        /// <summary>Gets the source to download from; null for an uninstall.</summary>
        public SourceRepository SourceRepository { get; }

        public static NuGetProjectAction CreateInstallProjectAction(PackageIdentity packageIdentity, SourceRepository sourceRepository)
        {
            return new NuGetProjectAction(packageIdentity, NuGetProjectActionType.Install, sourceRepository ?? throw new ArgumentNullException(nameof(sourceRepository)));
        }

        public static NuGetProjectAction CreateUninstallProjectAction(PackageIdentity packageIdentity)
        {
            return new NuGetProjectAction(packageIdentity, NuGetProjectActionType.Uninstall, null);
        }

        public override string ToString() => this.NuGetProjectActionType + " " + this.PackageIdentity;
    }

    /// <summary>
    /// Works out and carries out the actions that install a package with its dependencies into a project.
    /// </summary>
    public class NuGetPackageManager
    {
        private readonly ISourceRepositoryProvider sourceRepositoryProvider;

        /// <summary>
        /// This stub drops the settings argument; NuGet's manager keeps it and reads its
        /// configuration from it.
        /// </summary>
        public NuGetPackageManager(ISourceRepositoryProvider sourceRepositoryProvider, ISettings settings, string packagesFolderPath)
        {
            this.sourceRepositoryProvider = sourceRepositoryProvider ?? throw new ArgumentNullException(nameof(sourceRepositoryProvider));
            this.PackagesFolderPath = packagesFolderPath;
            this.PackagesFolderSourceRepository = sourceRepositoryProvider.CreateRepository(new PackageSource(packagesFolderPath));
        }

        public string PackagesFolderPath { get; }

        /// <summary>Gets or sets the repository over the installed packages, which also tells their dependencies.</summary>
        public SourceRepository PackagesFolderSourceRepository { get; set; }

        /// <summary>
        /// Resolves the package and its dependencies against the installed packages and the sources, and
        /// returns the uninstall actions (replaced versions) followed by the install actions, dependencies first.
        /// </summary>
        public async Task<IEnumerable<NuGetProjectAction>> PreviewInstallPackageAsync(NuGetProject nuGetProject, PackageIdentity packageIdentity, ResolutionContext resolutionContext,
            INuGetProjectContext nuGetProjectContext, IEnumerable<SourceRepository> primarySources, IEnumerable<SourceRepository> secondarySources, CancellationToken token)
        {
            var logger = nuGetProjectContext.PackageExtractionContext?.Logger ?? NullLogger.Instance;
            var installed = (await nuGetProject.GetInstalledPackagesAsync(token).ConfigureAwait(false)).ToList();
            if (installed.Any(p => p.PackageIdentity.Equals(packageIdentity)))
            {
                return Enumerable.Empty<NuGetProjectAction>();
            }

            // This stub searches primary and secondary sources alike, so the requested package may
            // come from a secondary source; NuGet's manager looks for the requested package in the
            // primary sources only and uses the secondary ones for its dependencies.
            var sources = primarySources.Concat(secondarySources).ToList();
            var available = await this.GatherAsync(packageIdentity, installed, sources, nuGetProject, resolutionContext, logger, token).ConfigureAwait(false);

            var installedIds = installed.Select(p => p.PackageIdentity.Id).Where(id => !id.Equals(packageIdentity.Id, StringComparison.OrdinalIgnoreCase));
            var context = new PackageResolverContext(
                resolutionContext.DependencyBehavior,
                new[] { packageIdentity.Id },
                installedIds.Concat(new[] { packageIdentity.Id }),
                installed.Where(p => !p.PackageIdentity.Id.Equals(packageIdentity.Id, StringComparison.OrdinalIgnoreCase)),
                installed.Select(p => p.PackageIdentity),
                available.Keys,
                sources.Select(s => s.PackageSource),
                logger);
            var resolved = new PackageResolver().Resolve(context, token).ToList();

            var actions = new List<NuGetProjectAction>();
            foreach (var identity in resolved.Where(r => !installed.Any(p => p.PackageIdentity.Equals(r))))
            {
                actions.AddRange(installed.Where(p => p.PackageIdentity.Id.Equals(identity.Id, StringComparison.OrdinalIgnoreCase))
                    .Select(p => NuGetProjectAction.CreateUninstallProjectAction(p.PackageIdentity)));
            }

            foreach (var identity in resolved.Where(r => !installed.Any(p => p.PackageIdentity.Equals(r))))
            {
                var info = available.Keys.First(a => a.Equals(identity));
                actions.Add(NuGetProjectAction.CreateInstallProjectAction(identity, available[info]));
            }

            return actions;
        }

        /// <summary>Removes the packages to replace, then downloads and installs the new ones.</summary>
        public async Task ExecuteNuGetProjectActionsAsync(NuGetProject nuGetProject, IEnumerable<NuGetProjectAction> nuGetProjectActions, INuGetProjectContext nuGetProjectContext,
            SourceCacheContext sourceCacheContext, CancellationToken token)
        {
            var logger = nuGetProjectContext.PackageExtractionContext?.Logger ?? NullLogger.Instance;
            var actions = nuGetProjectActions.ToList();
            foreach (var action in actions.Where(a => a.NuGetProjectActionType == NuGetProjectActionType.Uninstall))
            {
                await nuGetProject.UninstallPackageAsync(action.PackageIdentity, nuGetProjectContext, token).ConfigureAwait(false);
            }

            // Nothing is rolled back if a download or an install throws: uninstalls and installs
            // already done stay in place, whereas NuGet's manager undoes the actions it has
            // already carried out.
            foreach (var action in actions.Where(a => a.NuGetProjectActionType == NuGetProjectActionType.Install))
            {
                var download = await action.SourceRepository.GetResourceAsync<DownloadResource>(token).ConfigureAwait(false);
                using (var result = await download.GetDownloadResourceResultAsync(action.PackageIdentity, new PackageDownloadContext(sourceCacheContext ?? new SourceCacheContext()),
                    this.PackagesFolderPath, logger, token).ConfigureAwait(false))
                {
                    if (result.Status != DownloadResourceResultStatus.Available)
                    {
                        throw new InvalidOperationException($"Package {action.PackageIdentity} is not found in {action.SourceRepository.PackageSource.Source}.");
                    }

                    await nuGetProject.InstallPackageAsync(action.PackageIdentity, result, nuGetProjectContext, token).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Collects the dependency information of the package, of everything it may need and of the
        /// installed packages; each package is taken from the first source that has it, the installed
        /// folder last. Only the requested version of the package itself is kept.
        /// </summary>
        private async Task<Dictionary<SourcePackageDependencyInfo, SourceRepository>> GatherAsync(PackageIdentity target, IEnumerable<PackageReference> installed,
            IList<SourceRepository> sources, NuGetProject project, ResolutionContext resolutionContext, ILogger logger, CancellationToken token)
        {
            var result = new Dictionary<SourcePackageDependencyInfo, SourceRepository>(PackageIdentityComparer.Default);
            var repositories = sources.Concat(this.PackagesFolderSourceRepository != null ? new[] { this.PackagesFolderSourceRepository } : new SourceRepository[0]).ToList();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var queue = new Queue<string>(new[] { target.Id }.Concat(installed.Select(p => p.PackageIdentity.Id)));
            while (queue.Count > 0)
            {
                var id = queue.Dequeue();
                if (!seen.Add(id))
                {
                    continue;
                }

                foreach (var repository in repositories)
                {
                    var resource = await repository.GetResourceAsync<DependencyInfoResource>(token).ConfigureAwait(false);
                    if (resource == null)
                    {
                        continue;
                    }

                    var packages = await resource.ResolvePackages(id, project.TargetFramework, resolutionContext.SourceCacheContext, logger, token).ConfigureAwait(false);
                    foreach (var package in packages)
                    {
                        bool isTarget = package.Id.Equals(target.Id, StringComparison.OrdinalIgnoreCase);
                        if ((isTarget && !package.Version.Equals(target.Version)) ||
                            (!isTarget && package.Version.IsPrerelease && !resolutionContext.IncludePrerelease) ||
                            (!resolutionContext.IncludeUnlisted && !package.Listed) ||
                            result.ContainsKey(package))
                        {
                            continue;
                        }

                        result.Add(package, repository);
                        foreach (var dependency in package.Dependencies)
                        {
                            queue.Enqueue(dependency.Id);
                        }
                    }
                }
            }

            return result;
        }
    }
}

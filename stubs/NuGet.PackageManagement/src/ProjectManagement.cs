// Stand-in for the NuGet.PackageManagement assembly (namespace NuGet.ProjectManagement), which no
// registry here serves: only the members that the plug-in installer calls. The work (extracting a
// package into a folder, reading its manifests) is done by the served NuGet.Packaging.
namespace NuGet.ProjectManagement
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using NuGet.Common;
    using NuGet.Frameworks;
    using NuGet.Packaging;
    using NuGet.Packaging.Core;
    using NuGet.Protocol.Core.Types;

    public enum MessageLevel
    {
        Info,
        Warning,
        Debug,
        Error
    }

    public enum FileConflictAction
    {
        Overwrite,
        Ignore,
        OverwriteAll,
        IgnoreAll
    }

    public enum NuGetActionType
    {
        Install,
        Uninstall,
        Reinstall,
        Update,
        UpdateAll
    }

    /// <summary>Source control of the project files; a folder project has none.</summary>
    public interface ISourceControlManagerProvider
    {
    }

    /// <summary>Host context of an operation (opening files, services); a console or folder install has none.</summary>
    public abstract class ExecutionContext
    {
    }

    /// <summary>What a project operation reports to, and how it extracts packages.</summary>
    public interface INuGetProjectContext
    {
        PackageExtractionContext PackageExtractionContext { get; set; }

        XDocument OriginalPackagesConfig { get; set; }

        ISourceControlManagerProvider SourceControlManagerProvider { get; }

        ExecutionContext ExecutionContext { get; }

        NuGetActionType ActionType { get; set; }

        Guid OperationId { get; set; }

        void Log(MessageLevel level, string message, params object[] args);

        void Log(ILogMessage message);

        void ReportError(string message);

        void ReportError(ILogMessage message);

        FileConflictAction ResolveFileConflict(string message);
    }

    /// <summary>A target that packages are installed into.</summary>
    public abstract class NuGetProject
    {
        /// <summary>Gets the framework that dependencies are chosen for.</summary>
        public virtual NuGetFramework TargetFramework => NuGetFramework.AnyFramework;

        public abstract Task<IEnumerable<PackageReference>> GetInstalledPackagesAsync(CancellationToken token);

        public abstract Task<bool> InstallPackageAsync(PackageIdentity packageIdentity, DownloadResourceResult downloadResourceResult, INuGetProjectContext nuGetProjectContext, CancellationToken token);

        public abstract Task<bool> UninstallPackageAsync(PackageIdentity packageIdentity, INuGetProjectContext nuGetProjectContext, CancellationToken token);
    }

    /// <summary>
    /// A folder of extracted packages, one sub-folder per package as the path resolver names it.
    /// </summary>
    public class FolderNuGetProject : NuGetProject
    {
        public FolderNuGetProject(string root, PackagePathResolver packagePathResolver)
        {
            this.Root = root ?? throw new ArgumentNullException(nameof(root));
            this.PackagePathResolver = packagePathResolver ?? throw new ArgumentNullException(nameof(packagePathResolver));
        }

        public string Root { get; }

        public PackagePathResolver PackagePathResolver { get; }

        public virtual bool PackageExists(PackageIdentity packageIdentity)
        {
            var path = this.PackagePathResolver.GetInstalledPath(packageIdentity);
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        /// <summary>Lists the packages whose manifest lies in a sub-folder of the root.</summary>
        public override Task<IEnumerable<PackageReference>> GetInstalledPackagesAsync(CancellationToken token)
        {
            var result = !Directory.Exists(this.Root)
                ? Enumerable.Empty<PackageReference>()
                : Directory.GetDirectories(this.Root)
                    .SelectMany(d => Directory.GetFiles(d, "*" + PackagingCoreConstants.NuspecExtension))
                    .Select(f => new PackageReference(new NuspecReader(f).GetIdentity(), this.TargetFramework))
                    .ToList();
            return Task.FromResult(result);
        }

        /// <summary>Extracts the downloaded package into its folder under the root.</summary>
        public override async Task<bool> InstallPackageAsync(PackageIdentity packageIdentity, DownloadResourceResult downloadResourceResult, INuGetProjectContext nuGetProjectContext, CancellationToken token)
        {
            if (downloadResourceResult == null)
            {
                throw new ArgumentNullException(nameof(downloadResourceResult));
            }

            if (this.PackageExists(packageIdentity))
            {
                nuGetProjectContext.Log(MessageLevel.Warning, "Package {0} already exists in folder {1}", packageIdentity, this.Root);
                return false;
            }

            Directory.CreateDirectory(this.Root);
            if (downloadResourceResult.PackageStream != null)
            {
                downloadResourceResult.PackageStream.Seek(0, SeekOrigin.Begin);
                await PackageExtractor.ExtractPackageAsync(downloadResourceResult.PackageSource, downloadResourceResult.PackageStream, this.PackagePathResolver, nuGetProjectContext.PackageExtractionContext, token).ConfigureAwait(false);
            }
            else
            {
                await PackageExtractor.ExtractPackageAsync(downloadResourceResult.PackageSource, downloadResourceResult.PackageReader, this.PackagePathResolver, nuGetProjectContext.PackageExtractionContext, token).ConfigureAwait(false);
            }

            nuGetProjectContext.Log(MessageLevel.Info, "Added package {0} to folder {1}", packageIdentity, this.Root);
            return true;
        }

        /// <summary>Deletes the package's folder.</summary>
        public override Task<bool> UninstallPackageAsync(PackageIdentity packageIdentity, INuGetProjectContext nuGetProjectContext, CancellationToken token)
        {
            var path = this.PackagePathResolver.GetInstalledPath(packageIdentity);
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return Task.FromResult(false);
            }

            Directory.Delete(path, true);
            nuGetProjectContext.Log(MessageLevel.Info, "Removed package {0} from folder {1}", packageIdentity, this.Root);
            return Task.FromResult(true);
        }
    }
}

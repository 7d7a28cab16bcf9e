/*
 * Wraps one plug-in folder, described by an INugetPluginFolderInfo, as both a plug-in and a
 * package-info object, and reads its id, title, tags and declared dependencies from the folder's
 * nuspec through CsaNuspecReader. The public constructor runs the private one first, which sets up
 * the nuspec reader and the plug-in path. It then checks its own arguments, resolves each declared
 * dependency through the repository, and only after that decides whether to load extensions. When
 * the package needs a newer application build, or its id is flagged as unsupported, it keeps an
 * empty extension list and records a validation message instead. Facts about the folder, such as
 * the version and assembly paths, are read through the folder info on each access.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Package;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Validation;
using NuGet.Packaging.Core;
using NuGet.Versioning;
using System;
using System.IO;

// ReSharper disable once CheckNamespace
namespace DortaTor.Csa.PackageManagement.Plugins
{
  /// <summary>
  ///   NuGet package plug-in is a plug-in that was stored as a NuGet package.
  /// </summary>
  internal class NugetLocalPackagePlugin : IPlugin, IPackageInfo
  {
    /// <summary>
    /// Holds only the dependencies that the repository managed to resolve; ids that
    /// TryLoadDependency rejects are left out, so this list can be shorter than dependenciesSpecs.
    /// </summary>
    private readonly List<IPlugin> dependencies = new List<IPlugin>();
    private readonly INugetPluginFolderInfo info;
    private readonly CsaNuspecReader nuspec;
    /// <summary>
    /// Declared dependency specs keyed by id, compared case-insensitively;
    /// ValidateDependencyVersion looks up the declared version range here.
    /// </summary>
    private readonly Dictionary<string, PackageDependency> dependenciesSpecs;

    /// <summary>
    /// The repository must be non-null and the extensions path non-empty; the chained private
    /// constructor runs before these checks, so info is asserted first.
    /// </summary>
    internal NugetLocalPackagePlugin(PluginRepository repository, INugetPluginFolderInfo info, string extensionsFilePath)
      : this(info)
    {
      repository.AssertNotNull(nameof(repository));
      extensionsFilePath.AssertNotNullOrEmpty(nameof(extensionsFilePath));

      Repository = repository;
      ExtensionsPath = extensionsFilePath;
      // Keys compare case-insensitively, so dependency ids differing only by case map to one
      // entry; when the package lists the same id more than once, across groups or within one,
      // the first entry is kept.
      dependenciesSpecs = nuspec.GetDependencyGroups().SelectMany(g => g.Packages)
        .GroupBy(d => d.Id, StringComparer.OrdinalIgnoreCase)
        .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
      string[] dependencyList = dependenciesSpecs.Keys.ToArray();
      // Dependencies are resolved before extension loading below, and PackageDependencies lists
      // every declared id, one per line, including any that failed to resolve.
      AddDependencies(dependencyList);
      PackageDependencies = string.Join(Environment.NewLine, dependencyList);
      PackageTags = new PackageTags(nuspec.GetTags());

      // A positive comparison means the package needs a newer build than the one running, so it
      // gets no extensions and an error message is recorded instead.
      if (PackageTags.ApplicationBuildVersion.CompareTo(RuntimeEnvironment.CurrentApplicationVersion) > 0)
      {
        Extensions = Enumerable.Empty<Extension>();
        LoadPluginValidationProvider.AddMessage(PluginId, ValidationMessageType.Error, ValidationMessageCode.NotSupported,
          $"Plug-in requires application version {PackageTags.ApplicationBuildVersion}");
      }
      else if (PluginUtility.IsUnsupportedPluginId(PluginId))
      {
        Extensions = Enumerable.Empty<Extension>();
        LoadPluginValidationProvider.AddMessage(PluginId, ValidationMessageType.Information, ValidationMessageCode.NotSupported,
          $"Plug-in is not supported by the x64 version of {RuntimeEnvironment.ApplicationProductName}");
      }
      else
      {
        Extensions = Repository.ExtensionPointManager.LoadExtensions(this);
      }

      // Assemblies are loaded eagerly for start-up ids even when the plug-in was rejected above
      // and has no extensions, because this check is independent of that branch.
      if (PluginUtility.IsLoadedOnStartUp(PluginId))
      {
        AssemblyReferences.ForEach(r => r.LoadAssembly());
      }
    }

    /// <summary>
    ///   Load input NuGet package as plug-in.
    /// </summary>
    /// <param name="info">Nuget plug-in folder info.</param>
    private NugetLocalPackagePlugin(INugetPluginFolderInfo info)
    {
      info.AssertNotNull(nameof(info));

      this.info = info;
      nuspec = new CsaNuspecReader(info);
      // Without a nuspec path, PluginPath falls back to the shared install path rather than the
      // package folder.
      PluginPath = string.IsNullOrEmpty(info.NuspecPath) ? PluginPaths.PluginInstallPath : Path.GetDirectoryName(info.NuspecPath);

      // Delay loading until after dependencies are loaded
      Extensions = Enumerable.Empty<Extension>();
    }

    /// <inheritdoc />
    public IEnumerable<IPlugin> Dependencies => dependencies.AsReadOnly();

    /// <inheritdoc />
    public string PluginId => nuspec.GetId();

    /// <inheritdoc />
    public string PluginPath { get; }

    /// <inheritdoc />
    public string ExtensionsPath { get; }

    /// <inheritdoc />
    public string AssemblyPath
    {
      get
      {
        // Prefers the primary assembly's folder, then the folder of the first discovered assembly,
        // and finally PluginPath when no assembly was found.
        return string.IsNullOrEmpty(info.PrimaryAssemblyPath)
          ? (info.AssemblyPaths.Select(a => Path.GetDirectoryName(a)).FirstOrDefault() ?? PluginPath)
          : Path.GetDirectoryName(info.PrimaryAssemblyPath);
      }
    }

    /// <inheritdoc />
    public PluginPresence Presence
    {
      get { return PluginPresence.Local; }
    }

    /// <inheritdoc />
    public PluginLoadStatus LoadStatus
    {
      // A plug-in with no extensions, as when it is rejected above, reports ExtensionsLoaded.
      get { return Extensions.Any(ext => ext.ExtensionPresence == ExtensionPresence.LoadFailed) ? PluginLoadStatus.ExtensionLoadFailed : PluginLoadStatus.ExtensionsLoaded; }
    }

    /// <inheritdoc />
    public PluginRepository Repository { get; }

    /// <inheritdoc />
    public IEnumerable<Extension> Extensions { get; }

    /// <inheritdoc />
    public IEnumerable<string> AssemblyPaths => info.AssemblyPaths;

    /// <inheritdoc />
    public IEnumerable<AssemblyReference> AssemblyReferences => info.AssemblyReferences;

    /// <inheritdoc />
    public string PackageId => nuspec.GetId();

    /// <inheritdoc />
    public string PackageName => PackageId + '.' + SemanticPackageVersion;

    /// <inheritdoc />
    public string PackageTitle => nuspec.GetTitle();

    /// <inheritdoc />
    public string PackageAuthors => nuspec.GetAuthors();

    /// <inheritdoc />
    public string PackageCopyright => nuspec.GetCopyright();

    /// <inheritdoc />
    public string PackageReleaseNotes => nuspec.GetReleaseNotes();

    /// <inheritdoc />
    public string SemanticPackageVersion => info.Version;

    ///  <inheritdoc />
    public bool IsPrerelease => info.IsPrerelease;

    /// <inheritdoc />
    public string PackageDescription => nuspec.GetDescription();

    /// <inheritdoc />
    public string PackageDependencies { get; private set; }

    /// <inheritdoc />
    public string PackagePublished => string.Empty;

    /// <inheritdoc />
    public PackageTags PackageTags { get; }

    private void AddDependencies(IEnumerable<string> dependencyList)
    {
      foreach (string d in dependencyList)
      {
        // Ids that cannot be resolved are skipped silently here.
        if (Repository.TryLoadDependency(this, d, out IPlugin dependency))
        {
          dependencies.Add(dependency);
        }
      }
    }

    /// <inheritdoc />
    public bool ValidateDependencyVersion(string dependencyId, string dependencyVersion)
    {
      // A missing or unparsable local version is treated as 0.0.0, so it fails any range whose
      // lower bound is above zero.
      if (!NuGetVersion.TryParse(dependencyVersion, out NuGetVersion localDependencyVersion))
      {
        localDependencyVersion = new NuGetVersion(0, 0, 0);
      }

      // An id that this package does not declare is rejected outright.
      if (!dependenciesSpecs.TryGetValue(dependencyId, out PackageDependency depSpec))
      {
        return false;
      }

      // A spec without a version range accepts any version; for example, with range [1.2, 2.0), a
      // local version of 1.5.0 returns true, while an unparsable version becomes 0.0.0 and returns
      // false.
      return depSpec.VersionRange?.Satisfies(localDependencyVersion) ?? true;
    }
  }
}

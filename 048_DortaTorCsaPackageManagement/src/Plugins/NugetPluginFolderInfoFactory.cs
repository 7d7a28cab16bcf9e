/*
 * Creates PluginFolderInfo objects for a single folder or for each direct subfolder of a parent
 * folder, and picks the highest-versioned entry from a set using NugetPluginFolderVersionComparer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Plugins;
using NuGet.Frameworks;
using NuGet.Versioning;

// ReSharper disable once CheckNamespace
namespace DortaTor.Csa.PackageManagement.Plugins
{
  /// <summary>
  ///   Create NugetPluginFolderInfo.
  /// </summary>
  public class NugetPluginFolderInfoFactory : INugetPluginFolderInfoFactory
  {
    private static NugetPluginFolderVersionComparer versionComparer = new NugetPluginFolderVersionComparer();

    /// <inheritdoc />
    public INugetPluginFolderInfo CreateFolderInfo(string folderPath)
    {
      return new PluginFolderInfo(folderPath);
    }

    /// <inheritdoc />
    public INugetPluginFolderInfo CreateFolderInfo(DirectoryInfo folderInfo)
    {
      return new PluginFolderInfo(folderInfo);
    }

    /// <inheritdoc />
    public IEnumerable<INugetPluginFolderInfo> CreateFolderInfos(string parentFolderPath)
    {
      var parentFolder = new DirectoryInfo(parentFolderPath);
      return CreateFolderInfos(parentFolder);
    }

    /// <inheritdoc />
    public IEnumerable<INugetPluginFolderInfo> CreateFolderInfos(DirectoryInfo parentFolderInfo)
    {
      // GetDirectories runs immediately, but the Select and sorts are deferred, so the
      // PluginFolderInfo objects are rebuilt on every enumeration; subfolders are ordered by the
      // implicit dependency order of their ids, then by last access time, oldest first.
      IOrderedEnumerable<PluginFolderInfo> pluginFolders = parentFolderInfo
                                                           .GetDirectories().Select(d => new PluginFolderInfo(d))
                                                           .OrderBy(p => PluginUtility.ImplicitDependencyOrder(p.PluginId))
                                                           .ThenBy(p => p.FolderInfo.LastAccessTimeUtc);
      return pluginFolders;
    }

    public INugetPluginFolderInfo GetHighestVersion(IEnumerable<INugetPluginFolderInfo> nugetPluginFolders)
    {
      INugetPluginFolderInfo currentInfo = null;

      foreach(var p in nugetPluginFolders)
      {
        // A candidate replaces the current best only when it compares strictly higher, so among
        // equal versions the first one seen is kept; the comparer treats unparsable versions as
        // 0.0.0.
        currentInfo = currentInfo != null && versionComparer.Compare(p, currentInfo) <= 0 ? currentInfo : p;
      }

      // Returns null when the input is empty.
      return currentInfo;
    }
  }
}

using System.Collections.Generic;
using DortaTor.Csa.Plugins;
using NuGet.Frameworks;
using NuGet.Versioning;

// ReSharper disable once CheckNamespace
namespace DortaTor.Csa.PackageManagement.Plugins
{
  /// <summary>
  ///   The comparer used to compare NuGet folder versions such as when ordering packages, using LINQ.
  /// </summary>
  public class NugetPluginFolderVersionComparer : IComparer<INugetPluginFolderInfo>
  {
    public int Compare(INugetPluginFolderInfo x, INugetPluginFolderInfo y)
    {
      // Unparsable or missing versions sort as 0.0.0, below any real version.
      if (!NuGetVersion.TryParse(x.Version, out NuGetVersion xFolderVersion))
      {
        xFolderVersion = new NuGetVersion(0, 0, 0);
      }

      if (!NuGetVersion.TryParse(y.Version, out NuGetVersion yFolderVersion))
      {
        yFolderVersion = new NuGetVersion(0, 0, 0);
      }

      // Compares version and prerelease label but ignores build metadata.
      return VersionComparer.VersionRelease.Compare(xFolderVersion, yFolderVersion);
    }
  }
}

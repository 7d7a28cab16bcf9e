using System.Collections.Generic;
using System.IO;

namespace DortaTor.Csa.Plugins
{
    /// <summary>
    /// Factory interface for creating <see cref="INugetPluginFolderInfo"/> instances.
    /// </summary>
    public interface INugetPluginFolderInfoFactory
    {
        /// <summary>
        /// Creates a new <see cref="INugetPluginFolderInfo"/> based on the specified
        /// <paramref name="folderPath"/>.
        /// </summary>
        /// <param name="folderPath">The plugin folder for which an info instance should be created.</param>
        /// <returns>A new <see cref="INugetPluginFolderInfo"/> instance.</returns>
        INugetPluginFolderInfo CreateFolderInfo(string folderPath);

        /// <summary>
        /// Creates a new <see cref="INugetPluginFolderInfo"/> based on the specified
        /// <paramref name="folderInfo"/>.
        /// </summary>
        /// <param name="folderInfo">The plugin folder for which an info instance should be created.</param>
        /// <returns>A new <see cref="INugetPluginFolderInfo"/> instance.</returns>
        INugetPluginFolderInfo CreateFolderInfo(DirectoryInfo folderInfo);

        /// <summary>
        /// Creates a set of <see cref="INugetPluginFolderInfo"/> instances based on folders within
        /// the specified <paramref name="parentFolderPath"/>.
        /// </summary>
        /// <param name="parentFolderPath">
        /// The path that will be searched for sub directories that contain plugins.
        /// </param>
        /// <returns>A new set of <see cref="INugetPluginFolderInfo"/> instances.</returns>
        IEnumerable<INugetPluginFolderInfo> CreateFolderInfos(string parentFolderPath);

        /// <summary>
        /// Creates a set of <see cref="INugetPluginFolderInfo"/> instances based on folders within
        /// the specified <paramref name="parentFolderInfo"/>.
        /// </summary>
        /// <param name="parentFolderInfo">
        /// The path that will be searched for sub directories that contain plugins.
        /// </param>
        /// <returns>A new set of <see cref="INugetPluginFolderInfo"/> instances.</returns>
        IEnumerable<INugetPluginFolderInfo> CreateFolderInfos(DirectoryInfo parentFolderInfo);

        /// <summary>
        /// Gets the nuget package with the highest version out of a list of packages.
        /// </summary>
        /// <param name="nugetPluginFolders">The list of folders to get the highest version folder from.</param>
        /// <returns>The nuget package in the list with the highest version.</returns>
        /// <remarks>
        /// If there are multiple packages with the same version number (for instance
        /// v1.0.1788 and v1.0.1788-b then the package with the higher release grouping
        /// (Production instead of Beta) is created. If there are multiple prereleases
        /// in the same release grouping, see RaldarenV3PluginFolderInfo for more details.
        /// </remarks>
        INugetPluginFolderInfo GetHighestVersion(IEnumerable<INugetPluginFolderInfo> nugetPluginFolders);
    }
}

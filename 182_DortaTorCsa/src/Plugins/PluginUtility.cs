using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NuGet;

namespace DortaTor.Csa.Plugins
{
    /// <summary>
    /// Rules on plug-in ids and folders shared by the plug-in loader and the package management.
    /// </summary>
    public static class PluginUtility
    {
        /// <summary>
        /// Ids of the plug-ins that the program ships with and that every other plug-in builds on.
        /// </summary>
        private static readonly string[] CorePrefixes = { "Support.", "Hardware." };

        /// <summary>
        /// Ids of the plug-ins a user installs on their own: the evaluation boards.
        /// </summary>
        private static readonly string[] ToplevelPrefixes = { "Board." };

        /// <summary>
        /// Ids that follow the naming of the program's own plug-ins.
        /// </summary>
        private static readonly string[] StandardPrefixes = { "Board.", "Chip.", "Hardware.", "Support.", "Vector." };

        /// <summary>
        /// Ids of plug-ins that only run in a 32-bit process. None is known so far.
        /// </summary>
        private static readonly string[] X86OnlyPrefixes = { };

        /// <summary>
        /// The version given to a plug-in folder whose name holds no version.
        /// </summary>
        public static readonly SemanticVersion SemanticNoVersion = new SemanticVersion("0.0.0.0");

        /// <summary>
        /// The text of <see cref="SemanticNoVersion"/>.
        /// </summary>
        public static readonly string NoVersionString = SemanticNoVersion.ToString();

        /// <summary>
        /// Gets the id prefixes of the core dependency plug-ins.
        /// </summary>
        public static IEnumerable<string> CoreDependencyPluginPrefixes => CorePrefixes;

        public static bool IsCoreDependency(this string pluginId)
        {
            return HasPrefix(pluginId, CorePrefixes);
        }

        /// <summary>
        /// A core dependency is a dependency of every plug-in, whether its nuspec names it or not.
        /// </summary>
        public static bool IsImplicitDependency(string pluginId)
        {
            return IsCoreDependency(pluginId);
        }

        /// <summary>
        /// Gives the order in which plug-in folders are read: the implicit dependencies (0) before the others (1).
        /// </summary>
        public static int ImplicitDependencyOrder(string pluginId)
        {
            return IsImplicitDependency(pluginId) ? 0 : 1;
        }

        /// <summary>
        /// The core dependencies start with the program, so all their assemblies load when their plug-in is created.
        /// </summary>
        public static bool IsLoadedOnStartUp(string pluginId)
        {
            return IsCoreDependency(pluginId);
        }

        /// <summary>
        /// Gets the plug-in id of a plug-in folder name or path: the part before the first "." followed by a digit,
        /// e.g. "Board.Alpha" for ".../Board.Alpha.1.2.0"; empty for a null or empty path.
        /// </summary>
        public static string GetPluginIdFromFolderPath(this string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return string.Empty;
            }

            var folderName = Path.GetFileName(folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            return Regex.Split(folderName, @"\.\d+")[0];
        }

        public static bool IsToplevelPluginId(string pluginId)
        {
            return HasPrefix(pluginId, ToplevelPrefixes);
        }

        /// <summary>
        /// Determines whether a plug-in id or assembly file name follows the naming of the program's plug-ins.
        /// </summary>
        public static bool IsStandardPluginId(string pluginIdOrFileName)
        {
            return HasPrefix(pluginIdOrFileName, StandardPrefixes);
        }

        public static bool IsUnsupportedPluginId(string pluginId)
        {
            return Environment.Is64BitProcess && HasPrefix(pluginId, X86OnlyPrefixes);
        }

        /// <summary>
        /// Gets the plug-in folders (one for each installed plug-in version) under a folder.
        /// </summary>
        public static IEnumerable<PluginFolderInfo> GetPluginFolders(string folder)
        {
            return Directory.Exists(folder)
                ? new DirectoryInfo(folder).GetDirectories().Select(d => new PluginFolderInfo(d))
                : Enumerable.Empty<PluginFolderInfo>();
        }

        private static bool HasPrefix(string pluginId, IEnumerable<string> prefixes)
        {
            return !string.IsNullOrEmpty(pluginId) && prefixes.Any(p => pluginId.StartsWith(p, StringComparison.OrdinalIgnoreCase));
        }
    }
}

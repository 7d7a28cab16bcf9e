/*
 * Applies pending plugin changes in two passes: first it deletes each plugin named in a removal
 * list kept in the plugin cache folder, then it moves each staged folder from that cache into the
 * install folder and grants authenticated users full control on it. Legacy packages are committed
 * the same way when their folder lies under Program Files (x86). Removal runs before commit, so an
 * install folder can be cleared before a staged copy is moved in. Any error escaping either pass
 * reaches callers as an InvalidOperationException.
 */
namespace DortaTor.Csa.PluginManagement
{
    #region using...

    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Plugins;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Principal;

    using JetBrains.Annotations;

    #endregion using...

    /// <summary>
    ///     Applies staged plugin updates.
    /// </summary>
    [UsedImplicitly]
    public static class PluginUpdater
    {
        #region Methods...

        /// <summary>
        /// Commits staged plugins.
        /// </summary>
        /// <exception cref="InvalidOperationException">If an error occurred while committing.</exception>
        public static void CommitPackages()
        {
            try
            {
                RemovePlugins();
                CommitPlugins();
            }
            catch (Exception e)
            {
                // Keeps the original message and inner exception, so callers handle one exception
                // type whatever failed underneath.
                throw new InvalidOperationException(e.Message, e);
            }
        }

        private static void RemovePlugins()
        {
            // The removal list holds one entry per line, matched against install folder names;
            // without the file there is nothing to remove.
            var removalPath = Path.Combine(PluginPaths.PluginCachePath, "remove.dat");
            if (!File.Exists(removalPath))
            {
                return;
            }

            var plugins = File.ReadAllLines(removalPath).ToList();
            foreach (var plugin in plugins)
            {
                TraceLogger.WriteLine("PluginUpdater> Removing " + plugin);
                // Deletes the folder named exactly after the entry, with errors ignored rather
                // than thrown.
                FileSystem.DeleteDirectory(
                    Path.Combine(PluginPaths.PluginInstallPath, plugin),
                    true,
                    ExceptionAction.Ignore);
                // Also deletes folders whose names start with the entry and whose parsed plugin id
                // equals it ignoring case; the prefix pattern alone would match "FooBar" for entry
                // "Foo", and the id check filters that out.
                foreach (var legacyPluginFolder in Directory.GetDirectories(PluginPaths.PluginInstallPath, plugin + "*")
                                                            .Where(x => x.GetPluginIdFromFolderPath().EqualsIgnoreCase(plugin))
                                                            .ToList())
                {
                    FileSystem.DeleteDirectory(legacyPluginFolder, true, ExceptionAction.Ignore);
                }
            }

            TraceLogger.WriteLine("PluginUpdater> Clearing removal list");
            // Reached only after every entry is processed, so an exception partway through leaves
            // the list in place for the next run.
            File.Delete(removalPath);
        }

        private static void CommitPlugins()
        {
            // stage plugins to be loaded from the Plugins folder w/ rights
            var dirInfo = new DirectoryInfo(PluginPaths.PluginCachePath);
            // Each subfolder of the cache is treated as one staged plugin.
            IEnumerable<DirectoryInfo> folders = dirInfo.GetDirectories();

            // also commit any legacy plugins packages
            if (Directory.Exists(PluginPaths.LegacyPluginInstallPath))
            {
                var specialPath = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
                // Legacy folders are added only when the legacy path starts with the Program Files
                // (x86) path, compared case-insensitively.
                if (PluginPaths.LegacyPluginInstallPath.StartsWithOrdinal(specialPath, true))
                {
                    folders = folders.Concat(new DirectoryInfo(PluginPaths.LegacyPluginInstallPath).GetDirectories());
                }
            }

            foreach (var folder in folders)
            {
                var folderName = folder.Name;
                var pluginId = folderName.GetPluginIdFromFolderPath();

                // Folders that yield no plugin id are skipped and left where they are.
                if (string.IsNullOrEmpty(folderName) || string.IsNullOrEmpty(pluginId))
                {
                    continue;
                }

                var destination = Path.Combine(PluginPaths.PluginInstallPath, folderName);
                TraceLogger.WriteLine("PluginUpdater> Committing " + pluginId);
                try
                {
                    TraceLogger.WriteLine($" - Moving {folder} to {destination}");
                    // A failed move is thrown rather than ignored, so granting rights is skipped
                    // for that folder.
                    FileSystem.MoveDirectory(folder.FullName, destination, ExceptionAction.Throw);
                    TraceLogger.WriteLine(" - Granting rights on " + destination);
                    new DirectoryInfo(destination).GrantRights(FileSystemRights.FullControl, WellKnownSidType.AuthenticatedUserSid, true, true, true);
                }
                catch (IOException e)
                {
                    // Errors are logged per folder and the loop goes on, so one bad package does
                    // not stop the rest; other exception types propagate to CommitPackages.
                    TraceLogger.WriteLine($"Error moving folder {folder} to {destination}:\r\n{e}");
                }
                catch (InvalidOperationException e)
                {
                    TraceLogger.WriteLine($"Error setting rights on folder {destination}:\r\n{e}");
                }
            }
        }

        #endregion Methods...
    }
}

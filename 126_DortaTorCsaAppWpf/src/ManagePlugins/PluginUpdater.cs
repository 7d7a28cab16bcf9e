/*
 * Applies staged plug-in changes from a cache folder to the install folder. CommitPackages first
 * deletes the plug-ins listed for removal. It then moves each cached plug-in folder into place and
 * deletes other installed folders of the same component. Both paths default to PluginSettings on
 * first use and are kept after that. Any failure is rethrown as an InvalidOperationException that
 * carries only the original message.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Plugins;

namespace DortaTor.Csa.App.Wpf.ManagePlugins
{
    public class PluginUpdater
    {
        private string cache;
        private string target;

        public void CommitPackages()
        {
            try
            {
                this.cache = this.cache ?? PluginSettings.PluginCachePath;
                this.target = this.target ?? PluginSettings.PluginInstallPath;
                // Removal runs first, so the folders that the commit step has just moved in are
                // never matched by the removal list.
                this.RemovePlugins();
                this.CommitPlugins();
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(e.Message);
            }
        }

        private void RemovePlugins()
        {
            // The list file is deleted only after every entry has been processed, so an exception
            // partway through leaves it in place.
            string file = Path.Combine(this.cache, "remove.dat");
            if (!File.Exists(file))
            {
                return;
            }

            // Each line is a plug-in name; every folder under any plug-in folder named exactly
            // that or starting with it followed by a dot is deleted, so "Foo" does not remove "FooBar".
            var toRemove = File.ReadAllLines(file).ToList();
            foreach (var plugin in toRemove)
            {
                if (string.IsNullOrWhiteSpace(plugin))
                {
                    continue;
                }

                TraceLogger.WriteLine("PluginUpdater> Removing " + plugin);
                // The wildcard only narrows the directory search; MatchesName then filters the
                // matches, and all of them are collected before any folder is deleted.
                var removed = PluginSettings.PluginFolders.SelectMany(x => Directory.GetDirectories(x, plugin + "*")).Where(x => MatchesName(x, plugin)).ToList();
                removed.ForEach(x => Directory.Delete(x, true));
            }

            TraceLogger.WriteLine("PluginUpdater> Clearing removal list");
            File.Delete(file);
        }

        private void CommitPlugins()
        {
            foreach (var directory in Directory.GetDirectories(this.cache))
            {
                // The name is the text after the last backslash. For example, a cache folder
                // ending in "Acme.Tools.2.1" gives the name "Acme.Tools.2.1" and the component
                // "Acme.Tools".
                string name = directory.Substring(directory.LastIndexOf('\\') + 1);
                string[] parts = name.Split('.');
                // Cache folders whose name has no dot are skipped and stay in the cache.
                if (parts.Length >= 2)
                {
                    string component = string.Join(".", parts.Take(2).ToArray());
                    var destination = Path.Combine(this.target, name);
                    TraceLogger.WriteLine("PluginUpdater> Committing " + component);

                    // Collected before the move. The destination is excluded because an existing
                    // folder with that exact name is cleared and replaced below instead.
                    var old = PluginSettings.PluginFolders
                                            .SelectMany(x => Directory.GetDirectories(x, component + "*"))
                                            .Where(x => MatchesName(x, component))
                                            .Where(x => !x.EqualsOrdinal(destination))
                                            .ToList();

                    // Directory.Move fails when the target already exists, so an existing copy of
                    // the same version is deleted first.
                    if (Directory.Exists(destination))
                    {
                        TraceLogger.WriteLine(" - Clearing destination folder " + destination);
                        Directory.Delete(destination, true);
                    }
                    TraceLogger.WriteLine(" - Moving " + directory);
                    Directory.Move(directory, destination);
                    
                    foreach (var oldFolder in old)
                    {
                        TraceLogger.WriteLine(" - Deleting old folder " + oldFolder);
                        Directory.Delete(oldFolder, true);
                    }
                }
            }
        }

        /// <summary>
        /// The comparison ignores case. For example, "Acme.Tools" matches "acme.tools" and
        /// "Acme.Tools.2.1" but not "Acme.ToolsExtra".
        /// </summary>
        private static bool MatchesName(string folder, string name)
        {
            string folderName = Path.GetFileName(folder);
            return folderName.Equals(name, StringComparison.OrdinalIgnoreCase)
                || folderName.StartsWith(name + ".", StringComparison.OrdinalIgnoreCase);
        }

        private void RemoveOrphans()
        {
        }
    }
}

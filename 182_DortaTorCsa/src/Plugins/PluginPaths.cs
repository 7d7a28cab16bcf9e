/*
 * Supplies the plugin feed address and the local folders for installed, cached, debug and legacy
 * plugins. The install and cache folders are resolved once, when the class is first used, and each
 * must pass a write probe. If either probe fails, the AceException escapes from the type
 * initializer wrapped in a TypeInitializationException.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Plugins
{
    public static class PluginPaths
    {
        public static string MainPluginRepositoryPath
        {
            get
            {
                return ExternalMainPluginRepositoryPath;
            }
        }

        public static string ExternalMainPluginRepositoryPath { get; } = "https://feeds.example/F/plugins/api/v3/index.json";

        /// <summary>
        /// Unexpanded form; PluginInstallPath is the expanded, full and checked version, and must
        /// be declared after this one because static initializers run in textual order.
        /// </summary>
        public static string RawPluginInstallPath { get; } = System.IO.Path.Combine(ApplicationDataPathSettings.RawGlobalAppDataFolder, "Plugins");

        public static string PluginInstallPath { get; } = AssertGlobalFolderIsUsable(PluginPaths.RawPluginInstallPath);

        public static string PluginCachePath { get; } = AssertGlobalFolderIsUsable(System.IO.Path.Combine(ApplicationDataPathSettings.RawGlobalAppDataFolder, "Cache", "Plugins"));

        public static string PluginDebugPath { get; } = GetDebugPath();

        public static string LegacyPluginInstallPath
        {
            get
            {
                return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Plugins\\");
            }
        }

        /// <summary>
        /// Expands environment variables, creates the folder if needed and proves it writable. With
        /// no probe file present, it grants FullControl to authenticated users and creates the
        /// probe; when the probe exists, it writes and deletes a test file instead. Either way it
        /// then creates and removes a test subfolder. Any failure is traced in full and rethrown
        /// with the message only.
        /// </summary>
        private static string AssertGlobalFolderIsUsable(string folder)
        {
            try
            {
                string fullPath = Path.GetFullPath(Environment.ExpandEnvironmentVariables(folder));
                if (!Directory.Exists(fullPath))
                {
                    Directory.CreateDirectory(fullPath);
                }

                var accessprobe = Path.Combine(fullPath, "ace.accessinfo");
                if (File.Exists(accessprobe))
                {
                    accessprobe = Path.Combine(fullPath, "ace.writetest.txt");
                    File.WriteAllText(accessprobe, string.Empty);
                    File.Delete(accessprobe);
                }
                else
                {
                    new DirectoryInfo(fullPath).GrantRights(FileSystemRights.FullControl, System.Security.Principal.WellKnownSidType.AuthenticatedUserSid, false, true, true);
                    using (File.Open(accessprobe, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
                    {
                    }
                }

                accessprobe = Path.Combine(fullPath, "ace.writetest");
                Directory.CreateDirectory(accessprobe);
                Directory.Delete(accessprobe);

                return fullPath;
            }
            catch (Exception x)
            {
                TraceLogger.WriteLine(string.Format("Cannot use global folder {0}:\r\n{1}", folder, x));
                throw new AceException("Cannot use global folder " + folder + ":\r\n" + x.Message);
            }
        }

        private static string GetDebugPath()
        {
            TraceLogger.WriteLine("Checking command line for DEBUGFROM option...");
            // Skips the executable name and takes the first argument that has the prefix and a
            // non-empty value, e.g. /DEBUGFROM=X gives X; the result is null when there is none.
            string debugpath = Environment.GetCommandLineArgs().Skip(1).Where(x => x.StartsWithOrdinal("/DEBUGFROM=", true) && x.Length > "/DEBUGFROM=".Length).Select(x => x.Substring("/DEBUGFROM=".Length)).FirstOrDefault();
            TraceLogger.WriteLine("- Debugging path is " + debugpath);
            return debugpath;
        }
    }
}

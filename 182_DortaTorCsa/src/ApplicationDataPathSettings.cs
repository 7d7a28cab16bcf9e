/*
 * Works out the per-user and global data folders the program uses, and creates each user folder
 * the first time it is read. The static constructor first derives BaseName from the entry
 * assembly's file name. It then builds a fixed table of named paths once. Most properties look up
 * a key in that table and pass the path through EnsureFolderExists, which records it under a lock
 * so creation is tried at most once per process. The executable, Python, raw global and
 * capture-settings paths are returned without creating anything.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace DortaTor.Csa
{
    public static class ApplicationDataPathSettings
    {
        /// <summary>
        /// Holds every path already handed to EnsureFolderExists; only the keys matter. The
        /// dictionary itself also serves as the lock object.
        /// </summary>
        private static readonly StringKeyDictionary<bool> VerifiedPaths = new StringKeyDictionary<bool>();

        /// <summary>
        /// Assigned once by the static constructor, and never changed afterwards.
        /// </summary>
        private static readonly Dictionary<string, string> DataPaths;

        public static string SessionFolder
        {
            get { return EnsureFolderExists(DataPaths["Sessions"]); }
        }

        public static string UserSettingsFolder
        {
            get { return EnsureFolderExists(DataPaths["UserSettings"]); }
        }

        public static string DefaultMacroFolder
        {
            get { return EnsureFolderExists(DataPaths["Macros"]); }
        }

        public static string DefaultScriptsFolder
        {
            get { return EnsureFolderExists(DataPaths["Scripts"]); }
        }

        public static string DefaultLayoutsFolder
        {
            get { return EnsureFolderExists(DataPaths["Layouts"]); }
        }

        public static string DefaultDeviceViewDesignerFolder
        {
            get { return EnsureFolderExists(DataPaths["Diagrams"]); }
        }

        public static string ErrorLogFolder
        {
            get { return EnsureFolderExists(DataPaths["Errors"]); }
        }

        public static string DefaultExportDataFolder
        {
            get { return EnsureFolderExists(DataPaths["ExportData"]); }
        }

        public static string AppDataFolder
        {
            get { return EnsureFolderExists(DataPaths["UserData"]); }
        }

        public static string BaseName { get; }

        public static string ExecutableFolderPath
        {
            get { return GetExecutableFolderPath(); }
        }

        public static string TempDataFolder
        {
            // For an entry assembly named Tool.exe this gives the system temp path plus "Tool".
            get { return EnsureFolderExists(Path.Combine(Path.GetTempPath(), BaseName)); }
        }

        public static string TempTestFolder
        {
            get { return EnsureFolderExists(TempDataFolder + @"\ACE\UnitTest"); }
        }

        public static string DefaultTempCaptureFolder
        {
            // The environment variable is returned unexpanded, and no folder is created.
            get { return @"%Temp%\ACE\CaptureSettings"; }
        }

        public static string PluginDesignerFolder
        {
            get { return EnsureFolderExists(DataPaths["PluginDesigner"]); }
        }

        [Obsolete("Use PythonZipFolder or PythonInstalledFolder instead to specify zipped or installed executable location")]
        public static string PythonFolder
        {
            get { return Path.Combine(GetExecutableFolderPath(), "python"); }
        }

        public static string PythonZipFolder
        {
            get { return Path.Combine(GetExecutableFolderPath(), "python"); }
        }

        public static string PythonInstallFolder
        {
            // This is built from the raw global root, so it may still contain an unexpanded
            // environment variable.
            get { return Path.Combine(RawGlobalAppDataFolder, "python38"); }
        }

        public static string UsageProfilingFolder
        {
            get { return EnsureFolderExists(DataPaths["Usage"]); }
        }

        /// <summary>
        /// Gets the raw unmodified data path for global application data.
        /// 
        /// Since the global application data could be in an environment variable it is possible the
        /// configured paths will not exist and additionally should be a path that can be consumed by
        /// external processes.  Therefore the paths used elsewhere should never be used without
        /// processing.  In cases where a path for data that is meant to used by external processes
        /// through the full path, this value will be used.
        /// </summary>
        public static string RawGlobalAppDataFolder
        {
            get { return DataPaths["RawGlobalData"]; }
        }

        /// <summary>
        /// Only TempTestFolder is created, not the returned subfolder. For example, "Export" gives
        /// TempTestFolder\Export_ plus a random name, so repeated calls give distinct paths.
        /// </summary>
        public static string CreateTempTestDirectoryPath(string subFolderName)
        {
            return Path.Combine(TempTestFolder, $"{subFolderName}_{Path.GetRandomFileName()}");
        }

        /// <summary>
        /// Deletes recursively; a path that does not exist is silently ignored.
        /// </summary>
        public static void DeleteTempDirectory(string filepath)
        {
            if (Directory.Exists(filepath))
            {
                Directory.Delete(filepath, true);
            }
        }

        /// <summary>
        /// The path is marked as verified before creation is attempted, and failures are only
        /// logged. A folder that could not be created is therefore not retried later in the
        /// process, and the path is returned either way.
        /// </summary>
        private static string EnsureFolderExists(string folder)
        {
            lock (VerifiedPaths)
            {
                bool ensured;
                if (!VerifiedPaths.TryGetValue(folder, out ensured))
                {
                    VerifiedPaths[folder] = true;
                    FileSystem.EnsureDirectoryExists(folder, ExceptionAction.LogAndContinue);
                }
            }

            return folder;
        }

        private static Dictionary<string, string> GetDataPaths()
        {
            // Runs inside the static constructor, so it can use BaseName but not DataPaths.
            var localAppData = Environment.GetEnvironmentVariable("LocalAppData");

            // In the case of some crash dump support systems the environment will be trimmed to only
            // limited variables, therefore we need to check to insure that the LocalAppData environment
            // is not empry and correct it when it is.
            if (string.IsNullOrEmpty(localAppData))
            {
                localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                Environment.SetEnvironmentVariable("LocalAppData", localAppData);
            }

            // This works during static construction because VerifiedPaths is initialized by its
            // field initializer before the static constructor body runs.
            EnsureFolderExists(localAppData);

            // A missing setting comes back as null, and SafeCast turns that into the empty string,
            // which selects the default branch below.
            var relativePath = ConfigurationManager.AppSettings.Get("BaseAppDataDirectory").SafeCast(string.Empty);

            if (string.IsNullOrEmpty(relativePath))
            {
                // Work around for when ACE was renamed.
                var executableFolder = Path.GetFileName(ExecutableFolderPath);
                // Example: a folder named "ACE 2" gives "DortaTor\ACE 2", while "Tool" gives
                // "DortaTor\" + BaseName. Default names never get the development or internal
                // suffix.
                relativePath = executableFolder.StartsWithOrdinal("ACE", true)
                                   ? @"DortaTor\" + executableFolder
                                   : @"DortaTor\" + BaseName;
            }
            else if (RuntimeEnvironment.RunningDevelopmentInstall && !relativePath.EndsWithOrdinal(" (development)"))
            {
                // Only a configured path gets a suffix. A value that already ends in the suffix is
                // left alone, and the development check wins over the internal one, so at most one
                // suffix is added. For example, a configured "DortaTor\ACE" on a development
                // install becomes "DortaTor\ACE (development)".
                relativePath += " (development)";
            }
            else if (RuntimeEnvironment.RunningInternalInstall && !relativePath.EndsWithOrdinal(" (internal)"))
            {
                relativePath += " (internal)";
            }

            // With the executable in a folder named "ACE 2", this becomes
            // LocalAppData\DortaTor\ACE 2.
            var userDataPath = Path.Combine(localAppData, relativePath);

            // Without a setting, the root stays the literal %ALLUSERSPROFILE% text, so
            // RawGlobalData keeps the unexpanded form that the RawGlobalAppDataFolder summary
            // describes.
            var globalRoot = ConfigurationManager.AppSettings.Get("GlobalRoot").SafeCast("%ALLUSERSPROFILE%");

            return new Dictionary<string, string>()
                   {
                       { "UserData", userDataPath },
                       { "Sessions", Path.Combine(userDataPath, "Sessions") },
                       { "UserSettings", Path.Combine(userDataPath, "UserSettings") },
                       { "Macros", Path.Combine(userDataPath, "Macros") },
                       { "Scripts", Path.Combine(userDataPath, "Scripts") },
                       { "Layouts", Path.Combine(userDataPath, "Layouts") },
                       { "Diagrams", Path.Combine(userDataPath, "Diagrams") },
                       { "Errors", Path.Combine(userDataPath, "Errors") },
                       { "ExportData", Path.Combine(userDataPath, "ExportData") },
                       { "PluginDesigner", Path.Combine(userDataPath, "PluginDesigner") },
                       { "RawGlobalData", Path.Combine(globalRoot, relativePath) },
                       { "Usage", Path.Combine(userDataPath, "Usage") }
                   };
        }

        private static string GetExecutableFolderPath()
        {
            // When there is no entry assembly, the application domain's base directory is used
            // instead.
            var exeNameProperties = Assembly.GetEntryAssembly();
            return Path.GetDirectoryName(exeNameProperties != null
                                             ? exeNameProperties.Location
                                             : AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Order matters here: BaseName must be set before GetDataPaths runs, because its default
        /// branch reads it.
        /// </summary>
        static ApplicationDataPathSettings()
        {
            var entryLocation = Assembly.GetEntryAssembly()?.Location;
            if (entryLocation == null)
            {
                // The fallback name is used only when both the entry assembly location and the
                // base directory are null.
                entryLocation = AppDomain.CurrentDomain.BaseDirectory ?? "ACE";
            }

            BaseName = Path.GetFileNameWithoutExtension(entryLocation);

            DataPaths = GetDataPaths();
        }
    }
}

namespace DortaTor.Csa.App.Wpf.ManagePlugins
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Xml;
    using System.Xml.Linq;
    using DortaTor.Csa.App.Manage.Plugins;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Plugins;

    /// <summary>
    /// This class provides methods to manage plugins on UI using API provided by Plugin manager.
    /// This class also does other initialization like copying plugin from temp location to actual location etc.
    /// </summary>
    public sealed class PluginManager
    {
        /// <summary>
        /// Constant board prefix.
        /// </summary>
        public const string BoardPrefix = "Board";

        /// <summary>
        /// Constant board csa controllers prefix.
        /// </summary>
        public const string BoardCsaControllersPrefix = "Board.Csa";

        /// <summary>
        /// Constant board sdp b interposer prefix.
        /// </summary>
        public const string BoardSdpBInterposerPrefix = "Board.Sdp";

        /// <summary>
        /// Constant chip prefix.
        /// </summary>
        public const string ChipPrefix = "Chip";

        /// <summary>
        /// Constant production.
        /// </summary>
        public const string Production = "Production";

        /// <summary>
        /// Constant Hidden.
        /// </summary>
        public const string Hidden = "[hide]";

        /// <summary>
        /// The nuget configuration path.
        /// </summary>
        private static string nugetConfigurationPath = string.Empty;

        /// <summary>
        /// The plugin install cache.
        /// </summary>
        private static string pluginInstallCache = string.Empty;

        /// <summary>
        /// The plugin repository path.
        /// </summary>
        private static string pluginRepositoryPath = string.Empty;

        /// <summary>
        /// The new versions available.
        /// </summary>
        private static bool newVersionsAvailable = false;

        /// <summary>
        /// package command - this stores the instance to be used within the class.
        /// </summary>
        private static PackageCommand packageCommand = null;

        /// <summary>
        /// Initializes static members of the <see cref="PluginManager"/> class.
        /// </summary>
        static PluginManager()
        {
            // With the repository disabled nothing is set up, so packageCommand stays null and
            // members that use it must not be reached.
            if (!PluginSettings.EnablePluginRepository)
            {
                return;
            }

            try
            {
                // The marker file name must be set before anything reads PluginsAltered, since
                // that property only checks whether this file exists.
                PluginsAlteredFileName = ApplicationDataPathSettings.PluginsAlteredFolder + @"\PluginsAltered.dat";
                EnsurePluginDirectoriesExist();

                // Reading ActivePluginRepositoryPath here may write the package sources XML,
                // creating it on a first run.
                packageCommand = new PackageCommand(PluginInstallCache, ActivePluginRepositoryPath, NuGetConfigurationPath);

                if (Repository == null)
                {
                    Repository = new Packages();
                    // An empty search text is passed here rather than GetSearchOperand, and only
                    // names starting with "Board" are kept, so chip packages never enter
                    // Repository from this path.
                    foreach (Package package in packageCommand.ListPackagesInRepository(string.Empty))
                    {
                        if (package.PackageName.StartsWith(BoardPrefix))
                        {
                            Repository.Add(package);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure turns the repository feature off for the rest of the run instead of
                // failing type initialisation, which would make every later use of the class
                // throw.
                PluginSettings.EnablePluginRepository = false;
                TraceLogger.WriteLine("Error encountered while intializing the plugin manager in the PluginManager() static constructor. Error=" + exception.Message + "\r\nStack=" + exception.ToString());
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether plugins altered.
        /// </summary>
        public static bool PluginsAltered
        {
            get
            {
                // The flag lives on disk as the presence of a file, so it persists across runs of
                // the application.
                return File.Exists(PluginsAlteredFileName);
            }
            
            set
            {
                if (value == true)
                {
                    if (!File.Exists(PluginsAlteredFileName))
                    {
                        // Create returns an open stream, which is disposed at once so the marker
                        // file is not left locked.
                        File.Create(PluginsAlteredFileName).Dispose();
                    }
                }
                else
                {
                    if (File.Exists(PluginsAlteredFileName))
                    {
                        File.Delete(PluginsAlteredFileName);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the configuration root path.
        /// </summary>
        public static string ConfigurationRootPath
        {
            get 
            { 
                // The configured value is a file path, so its folder is taken and given a trailing
                // separator.
                return FixupPath(Path.GetDirectoryName(NuGetConfigurationPath)); 
            }
        }

        /// <summary>
        /// Gets the nu get configuration path.Get NuGet configuration path from DI Config file
        /// </summary>
        public static string NuGetConfigurationPath
        {
            get
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(nugetConfigurationPath))
                    {
                        // A missing setting makes ExpandEnvironmentVariables throw on null, which
                        // is reported as the InvalidOperationException below.
                        nugetConfigurationPath = Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings.Get("NuGetConfigurationPath"));
                    }

                    return nugetConfigurationPath;
                }
                catch (Exception exception)
                {
                    throw new InvalidOperationException(@"'NuGetConfigurationPath' property is not configured/missing.", exception);
                }
            }
        }

        /// <summary>
        /// Gets the plugin install cache.Get Plugin Install Cache from DI Config file
        /// </summary>
        public static string PluginInstallCache
        {
            get 
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(pluginInstallCache))
                    {
                        // Unlike the NuGet path, a missing setting becomes an empty string, so
                        // FixupPath returns "\" rather than throwing.
                        pluginInstallCache = Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings.Get("PluginInstallCache") ?? string.Empty);
                    }

                    return FixupPath(pluginInstallCache);
                }
                catch (Exception exception)
                {
                    throw new InvalidOperationException(@"'PluginInstallCache' property is not configured/missing.", exception);
                }
            }
        }

        /// <summary>
        /// Gets the plugin repository path. Get Plugin Repository Path from DI Config file
        /// </summary>
        public static string PluginRepositoryPath
        {
            get
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(pluginRepositoryPath))
                    {
                        pluginRepositoryPath = Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings.Get("PluginRepositoryPath") ?? string.Empty);
                    }

                    return FixupPath(pluginRepositoryPath);
                }
                catch (Exception exception)
                {
                    throw new InvalidOperationException(@"'PluginRepositoryPath' property is not configured/missing.", exception);
                }
            }
        }

        /// <summary>
        /// Gets the active plugin repository path.
        /// </summary>
        public static string ActivePluginRepositoryPath
        {
            get 
            {
                string pluginNugetRepositoryPath = string.Empty;
                try
                {
                    // A missing sources file raises FileNotFoundException, which marks a new
                    // installation; the file is then created with a single active Production
                    // source.
                    pluginNugetRepositoryPath = UpdatePluginRepositoryPathXml();
                }
                catch (FileNotFoundException)
                {
                    pluginNugetRepositoryPath = InitializeNewInstallation();
                }

                return FixupPath(pluginNugetRepositoryPath);
            }
        }

        /// <summary>
        /// Gets a value indicating whether enable plugin manager.
        /// </summary>
        public static bool EnablePluginManager
        {
            get
            {
                return PluginSettings.EnablePluginRepository;
            }
        }

        /// <summary>
        /// Gets or sets the repository.
        /// </summary>
        public static Packages Repository { get; set; }        

        /// <summary>
        /// Gets or sets the plugins altered file name.
        /// </summary>
        private static string PluginsAlteredFileName
        {
            // Set only in the static constructor, so it stays null when the repository is
            // disabled.
            get; set;
        }

        /// <summary>
        /// This function prepares the plugin cache - this is a staging area where each time a
        /// package is installed, the entire NuGet plugin repo is copied into this location.
        /// In addition, a separate call must be made to  RestoreFromCache() to restore the
        /// original GUI installations, before the UI installs any plugins.
        /// </summary>
        public static void PreparePluginCache()
        {
            // first, clear the cache folder
            ClearCache();

            // The xcopy arguments append "*.*" directly to the folder, so both paths rely on
            // FixupPath having added the trailing separator.
            using (Process process = Xcopy(PluginSettings.PluginInstallPath, PluginInstallCache))
            {
                // Waiting keeps the cache complete before anything installs into the plugin
                // folder.
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Clears the cache.
        /// </summary>
        public static void ClearCache()
        {
            ClearFolder(PluginInstallCache);
        }

        /// <summary>
        /// This method must be called by the GUI once to restore the plugins
        /// that were present in the installation for running the GUI without 
        /// plugins.
        /// </summary>
        public static void RestoreFromCache()
        {
            // Restoring happens only when the marker file exists, so a run that changed no plugins
            // leaves the folder untouched.
            if (PluginSettings.EnablePluginRepository && PluginsAltered)
            {
                // first, clear the temp folder
                ClearFolder(PluginSettings.PluginInstallPath);

                // The flag is cleared only after a completed copy, so a failed or partial copy is
                // retried on the next call.

                // copy installer plugins into the plugin directory
                using (Process process = Xcopy(PluginInstallCache, PluginSettings.PluginInstallPath))
                {
                    process.WaitForExit();
                    if (process.ExitCode <= 1)
                    {
                        PluginsAltered = false;
                    }
                }
            }
        }

        /// <summary>
        /// Ensures the plugin directories exist.
        /// </summary>
        public static void EnsurePluginDirectoriesExist()
        {
            if (!Directory.Exists(PluginInstallCache))
            {
                Directory.CreateDirectory(PluginInstallCache);
            }

            if (!Directory.Exists(PluginSettings.PluginInstallPath))
            {
                Directory.CreateDirectory(PluginSettings.PluginInstallPath);
            }
        }

        /// <summary>
        /// Are new versions available. This function checks if plugins are enabled, and if so
        /// makes a call to check if new versions are availble
        /// </summary>
        public static bool AreNewVersionsAvailable()
        {
            if (PluginSettings.EnablePluginRepository)
            {
                // When the repository is disabled this keeps the last stored result, false unless
                // an earlier call set it.
                newVersionsAvailable = packageCommand.Version(GetSearchOperand("all"), Repository);
            }

            return newVersionsAvailable;
        }

        /// <summary>
        /// Shows manage plugin dialog.
        /// </summary>
        public static void ShowManagePluginDialog()
        {
            if (PluginSettings.EnablePluginRepository)
            {
                try
                {
                    using (Views.ManagePluginsWindow managePlugins = new Views.ManagePluginsWindow())
                    {
                        managePlugins.ShowDialog();
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Failed to initialize manage plugins view. Error=" + exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    throw;
                }
            }
        }

        /// <summary>
        /// Is the plugin visible.
        /// </summary>
        /// <param name="pluginItem">plugin information to check if its visible.</param>
        /// <returns>True is its visible and false otherwise.</returns>
        public static bool IsPluginVisible(Models.PluginItemDetail pluginItem)
        {
            // Chip packages are always hidden, as is any package whose description contains
            // "[hide]" in any letter case; a null Description would throw here.
            return !pluginItem.PackageName.StartsWith(ChipPrefix, StringComparison.CurrentCultureIgnoreCase)
                && !pluginItem.Description.Trim().ToLower(CultureInfo.CurrentCulture).Contains(Hidden);
        }

        /// <summary>
        /// List of plugins available in repository..
        /// </summary>
        /// <param name="searchText">Text to search within repository package names.</param>
        /// <returns>Collection of packages available in repository.</returns>
        public List<Models.PluginItemDetail> ListPackagesInRepository(string searchText)
        {
            List<Models.PluginItemDetail> list = new List<Models.PluginItemDetail>();

            // find the available plugin repository packages
            Packages packages = packageCommand.ListPackagesInRepository(GetSearchOperand(searchText));
            if (Repository == null)
            {
                // Repository is filled only once; each call still lists the packages matching
                // its own search text.
                Repository = packages;
            }

            foreach (Package package in packages)
            {
                list.Add(new Models.PluginItemDetail()
                {
                    Dependencies = package.Dependencies.Count > 0 ? string.Join(",", package.Dependencies) : string.Empty,
                    Description = package.Description,
                    IsInstalled = package.IsInstalled,
                    IsNewVersionAvailable = package.IsNewVersionAvailable,
                    Name = package.Title,
                    PackageName = package.PackageName,
                    Tags = package.Tags,
                    Title = package.Title,
                    Version = package.Version
                });
            }

            return list;
        }

        /// <summary>
        /// List of plugin installed.
        /// </summary>
        /// <param name="searchText">Text to search within installed package names.</param>
        /// <param name="findUpdates">True if search is to find updates.</param>
        /// <returns>Collection of package information.</returns>
        public IEnumerable<Models.PluginItemDetail> ListPackagesInstalled(string searchText, bool findUpdates = false)
        {   
            if (Repository == null)
            {
                // Once Repository is loaded, findUpdates compares the installed list against it.
                return this.ListPlugins(packageCommand.ListAlreadyInstalledPackages(GetSearchOperand(searchText), findUpdates));
            }
            else
            {
                if (findUpdates)
                {
                    return this.ListPlugins(packageCommand.UpdateStatusOfPackages(packageCommand.ListAlreadyInstalledPackages(GetSearchOperand(searchText), false), Repository));
                }
                else
                {
                    return this.ListPlugins(packageCommand.ListAlreadyInstalledPackages(GetSearchOperand(searchText), false));
                }
            }
        }

        /// <summary>
        /// Removes the installed package.
        /// </summary>
        /// <param name="packageName">Package to remove.</param>
        public void RemoveInstalledPackage(string packageName)
        {
            // dependencies should be removed first since they have to be there to remove plugin
            foreach (string dependency in GetPluginDependencies(packageName))
            {
                // Removing a board also removes every non-generic chip its extension files
                // reference, even if another installed board still uses that chip.
                packageCommand.Remove(dependency);
            }

            packageCommand.Remove(packageName);
        }

        /// <summary>
        /// Removes the installed packages.
        /// </summary>
        public void RemoveInstalledPackages()
        {
            // An empty name is passed to mean every installed package.
            packageCommand.Remove(string.Empty);
        }

        /// <summary>
        /// Installs the package.
        /// </summary>
        /// <param name="packageName">The packageName.</param>
        public void InstallPackage(string packageName)
        {
            packageCommand.Install(packageName);
        }

        /// <summary>
        /// This function parses the path and ensures it ends in a '\', or a '/' if it hits http.
        /// </summary>
        /// <param name="path">Supplied path to verify.</param>
        /// <returns>Verified path.</returns>
        private static string FixupPath(string path)
        {
            // Any path containing "http" counts as a URL and gets "/"; anything else gets "\". A
            // null path throws here.
            if (path.Contains("http"))
            {
                path = !path.EndsWith("/", StringComparison.CurrentCulture) ? path + "/" : path;
            }
            else
            {
                path = !path.EndsWith(@"\", StringComparison.CurrentCulture) ? path + @"\" : path;
            }

            return path;
        }

        /// <summary>
        /// Updates the plugin repository path.xml.
        /// </summary>
        /// <returns>Updated string.</returns>
        private static string UpdatePluginRepositoryPathXml()
        {
            bool change = false;
            string activePluginSource = string.Empty;

            // deserialize plugin package sources.
            PluginPackageSourcesViewModel sources = PluginPackageSourcesViewModel.Deserialize();

            // read the active source
            if (sources.Count > 0)
            {
                foreach (PluginPackageSourceViewModel source in sources)
                {
                    // A source whose name starts with "Production" is always forced to the
                    // configured repository path, so edits to it in the XML do not survive.
                    if (source.Name.StartsWith(Production, StringComparison.CurrentCultureIgnoreCase) && string.Compare(source.Source, PluginRepositoryPath, StringComparison.CurrentCultureIgnoreCase) != 0)
                    {
                        source.Source = PluginRepositoryPath;
                        change = true;
                    }

                    if (source.IsActive)
                    {
                        activePluginSource = source.Source;
                        // The loop stops at the first active source, so Production sources listed
                        // after it are not corrected or saved.
                        break;
                    }
                }

                // update if needed.
                if (change)
                {
                    PluginPackageSourcesViewModel.Serialize(sources);
                }
            }

            // if none is active, use the config file.
            return string.IsNullOrEmpty(activePluginSource) ? PluginRepositoryPath : activePluginSource;
        }

        /// <summary>
        /// Initializes a new installation. 
        /// </summary>
        /// <returns>Returns the plugin repository path.</returns>
        private static string InitializeNewInstallation()
        {
            PluginPackageSourcesViewModel sources = new PluginPackageSourcesViewModel
            {
                new PluginPackageSourceViewModel()
                {
                    IsActive = true,
                    Name = Production,
                    Source = PluginRepositoryPath
                }
            };

            PluginPackageSourcesViewModel.Serialize(sources);
            return PluginRepositoryPath;
        }

        /// <summary>
        /// gets the plugin dependencies. Strips if not a + - supporting chip.
        /// </summary>
        /// <param name="packageName">The package name.</param>
        /// <returns>returns the list of plugin dependencies.</returns>
        private static List<string> GetPluginDependencies(string packageName)
        {
            Dictionary<string, int> uniqueChips = new Dictionary<string, int>();
            List<string> chips = new List<string>();
            
            // Only names containing "Board" can have chip dependencies; other names return an
            // empty list.
            if (!packageName.Contains(BoardPrefix))
            {
                return chips;
            }

            // Load and parse the xml file.
            foreach (string pluginFolder in Directory.GetDirectories(PluginSettings.PluginsFolder, "*.*", SearchOption.TopDirectoryOnly))
            {
                // Matching is by substring, so a folder whose name merely contains the package
                // name is also scanned.
                if (pluginFolder.Contains(packageName))
                {
                    foreach (string extensionFile in Directory.GetFiles(pluginFolder, "*.Extensions.xml"))
                    {
                        XElement doc;
                        using (XmlReader xmlReader = XmlReader.Create(extensionFile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                        {
                            doc = XElement.Load(xmlReader);
                        }

                        XNamespace ns = @"DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd";

                        foreach (var nested in doc.Descendants(ns + "ChipReference"))
                        {
                            // Only the first attribute is read, so the chip name must be the first
                            // attribute of each ChipReference.
                            if (nested.HasAttributes && nested.FirstAttribute.Value.StartsWith(ChipPrefix + ".", StringComparison.CurrentCultureIgnoreCase))
                            {
                                string[] chipParts = nested.FirstAttribute.Value.Split(".".ToCharArray());
                                // Only the first two dot-separated parts are kept, so "Chip.X.Y"
                                // becomes the dependency "Chip.X".
                                string chip = string.Format("{0}.{1}", chipParts[0], chipParts[1]);

                                int count = 0;
                                // Duplicates and any chip with "generic" in its name are skipped.
                                if (!uniqueChips.TryGetValue(chip, out count) && !chip.ToLower(CultureInfo.CurrentCulture).Contains("generic"))
                                {
                                    uniqueChips.Add(chip, 1);
                                    chips.Add(string.Format("{0}.{1}", chipParts[0], chipParts[1]));
                                }
                            }
                        }

                        // Only the first extension file in each matching folder is read.
                        break;
                    }
                }
            }

            return chips;
        }

        /// <summary>
        /// Calls xcopy to copy from source to target folder.
        /// </summary>
        /// <param name="source">Path copied from.</param>
        /// <param name="target">Path copied to.</param>
        /// <returns>Process that does the copy.</returns>
        private static Process Xcopy(string source, string target)
        {
            return Process.Start(new ProcessStartInfo()
            {
                Arguments = string.Format(@"/S /E /Y ""{0}*.*"" ""{1}*.*""", source, target),
                FileName = "xcopy.exe",
                CreateNoWindow = true,
                UseShellExecute = true, // UseShellExecute must be set to true for overriding the WindowStyle
                WindowStyle = ProcessWindowStyle.Hidden
            });
        }

        /// <summary>
        /// Clears the folder.
        /// </summary>
        /// <param name="folderName">Folder to clear.</param>
        private static void ClearFolder(string folderName)
        {
            DirectoryInfo directory = new DirectoryInfo(folderName);

            foreach (FileInfo file in directory.GetFiles())
            {
                file.Delete();
            }

            foreach (DirectoryInfo subDirectory in directory.GetDirectories())
            {
                // Subfolders are emptied first because DirectoryInfo.Delete without recursion
                // fails on a non-empty folder. The top folder itself is kept.
                ClearFolder(subDirectory.FullName);
                subDirectory.Delete();
            }
        }

        /// <summary>
        /// Gets the search operand. String to match within repository.
        /// </summary>
        /// <param name="searchText">Match when search instance.</param>
        /// <returns>Search operand text to be used.</returns>
        private static string GetSearchOperand(string searchText)
        {
            // The leading space is part of the operand, for example "abc " becomes " abc" and
            // blank input becomes " all".
            return string.IsNullOrWhiteSpace(searchText) ? " all" : " " + searchText.Trim(); // if nothing is supplied, default to all
        }

        /// <summary>
        /// List of plugin information.
        /// </summary>
        /// <param name="packages">Collection of package information.</param>
        /// <returns>Return collection of plugin details.</returns>
        private IEnumerable<Models.PluginItemDetail> ListPlugins(Packages packages)
        {
            foreach (Package package in packages)
            {
                // A package without a title is shown by its package name.
                string name = package.Title ?? package.PackageName;

                // Status is empty for packages not installed, overwriting the model's default
                // "Available for install".
                string status = package.IsInstalled ? package.IsNewVersionAvailable ? "Update Available" : "Installed" : string.Empty;

                List<string> dependencies = package.Dependencies ?? new List<string>();

                string description = package.Description ?? string.Empty;

                Models.PluginItemDetail detail = new Models.PluginItemDetail();
                {
                    detail.Dependencies = dependencies.Count > 0 ? string.Join(",", package.Dependencies) : string.Empty;
                    detail.Description = description;
                    detail.IsInstalled = package.IsInstalled;
                    detail.IsNewVersionAvailable = package.IsNewVersionAvailable;
                    detail.Name = name;
                    detail.Status = status;
                    detail.PackageName = package.PackageName;
                    detail.Tags = package.Tags;
                    detail.Title = package.Title;
                    detail.Version = package.Version;
                };

                // Items are built lazily, so the packages are enumerated again each time the
                // result is iterated.
                yield return detail;
            }
        }
    }   
}

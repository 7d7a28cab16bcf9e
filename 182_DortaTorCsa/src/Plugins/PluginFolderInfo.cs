namespace DortaTor.Csa.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    using NuGet;

    /// <summary>
    /// Info object for plug-in folder.  Used to help find nuspec files from plug-in folder. 
    /// Is necessary because some nuspec files are not included in the same folder with the plug-in binaries
    /// and some plug-in folders contain more than one plug-in.
    /// </summary>
    /// <remarks>Name of this class will need to change once package folders differ from plug-in folders.</remarks>
    public class PluginFolderInfo : INugetPluginFolderInfo
    {
        private const string NuspecExtension = "nuspec";

        private IEnumerable<string> assemblyPaths;
        private List<AssemblyReference> assemblyReferences;
        private Uri licenseUri;
        private bool isLicenseUriSet;

        private DirectoryInfo folderInfo;
        private string nuspecPath;
        private IEnumerable<string> xmlFiles;

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginFolderInfo"/> class.
        /// </summary>
        /// <param name="folder">The folder path.</param>
        public PluginFolderInfo(string folder)
        {
            folder.AssertNotNullOrEmpty(nameof(folder));

            this.Folder = folder;
            this.ParseFolderName();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginFolderInfo"/> class.
        /// </summary>
        /// <param name="folderInfo">The folder information.</param>
        public PluginFolderInfo(DirectoryInfo folderInfo)
        {
            folderInfo.AssertNotNull(nameof(folderInfo));

            this.folderInfo = folderInfo;
            this.Folder = folderInfo.FullName;
            this.ParseFolderName();
        }

        /// <summary>
        /// Gets the plug-in's full folder path.
        /// </summary>
        public string Folder { get; private set; }

        /// <summary>
        /// The plug-in id associated with this folder.
        /// </summary>
        public string PluginId { get; private set; }

        /// <summary>
        /// The version of this plug-in.
        /// </summary>
        public SemanticVersion Version { get; private set; }

        /// <summary>
        /// Gets the plug-in folder's <see cref="DirectoryInfo"/>.
        /// </summary>
        public DirectoryInfo FolderInfo
        {
            get
            {
                if (this.folderInfo == null)
                {
                    this.folderInfo = new DirectoryInfo(this.Folder);
                }

                return this.folderInfo;
            }
        }

        /// <summary>
        /// Gets the path to the plug-in's nuspec file, or an empty string if none was found.
        /// </summary>
        public string NuspecPath
        {
            get
            {
                if (this.nuspecPath == null)
                {
                    // The result is cached, and an empty string marks "searched, none found" so a
                    // failing enumeration is not retried on every read.
                    if (!ExceptionExtensions.TryExecute(() => Directory.EnumerateFiles(this.Folder, this.PluginId + "*.nuspec").FirstOrDefault() ?? string.Empty, true, "Error while finding nuspec for " + this.PluginId + " in folder " + this.Folder + "!", out this.nuspecPath))
                    {
                        this.nuspecPath = string.Empty;
                    }
                }

                return this.nuspecPath;
            }
        }

        /// <summary>
        /// Gets the xml files in the plug-in's folder (used to find nuspec).
        /// </summary>
        public IEnumerable<string> XmlFiles
        {
            get
            {
                if (this.xmlFiles == null)
                {
                    // Searches all subfolders because a nuspec may sit apart from the plug-in
                    // binaries; failures are cached as an empty sequence.
                    if (!ExceptionExtensions.TryExecute(() => Directory.GetFiles(this.Folder, "*.xml", SearchOption.AllDirectories), true, "Error while finding xml files for " + this.PluginId + " in folder " + this.Folder, out this.xmlFiles))
                    {
                        this.xmlFiles = Enumerable.Empty<string>();
                    }
                }

                return this.xmlFiles;
            }
        }

        string INugetPluginFolderInfo.Version => this.Version.ToString();

        public bool IsPrerelease => !string.IsNullOrEmpty(this.Version.SpecialVersion);

        /// <summary>
        /// Gets the assemblies of the plug-in: those in its lib folder, else all in the folder and below.
        /// </summary>
        public IEnumerable<string> AssemblyPaths
        {
            get
            {
                if (this.assemblyPaths == null)
                {
                    var lib = Path.Combine(this.Folder, "lib");
                    if (!ExceptionExtensions.TryExecute(() => Directory.GetFiles(Directory.Exists(lib) ? lib : this.Folder, "*.dll", SearchOption.AllDirectories), true, "Error while finding assemblies for " + this.PluginId + " in folder " + this.Folder, out this.assemblyPaths))
                    {
                        this.assemblyPaths = Enumerable.Empty<string>();
                    }
                }

                return this.assemblyPaths;
            }
        }

        /// <summary>
        /// Gets the assembly named after the plug-in id, or an empty string if there is none.
        /// </summary>
        public string PrimaryAssemblyPath =>
            this.AssemblyPaths.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p).EqualsIgnoreCase(this.PluginId)) ?? string.Empty;

        /// <summary>
        /// Gets the managed assemblies of the plug-in, the primary assembly first.
        /// </summary>
        public IEnumerable<AssemblyReference> AssemblyReferences
        {
            get
            {
                if (this.assemblyReferences == null)
                {
                    var paths = string.IsNullOrEmpty(this.PrimaryAssemblyPath) ? this.AssemblyPaths : this.AssemblyPaths.Prepend(this.PrimaryAssemblyPath).Distinct();
                    this.assemblyReferences = AssemblyReference.GetReferences(paths).ToList();
                }

                return this.assemblyReferences;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the nuspec names a licence (its licenseUrl).
        /// </summary>
        public bool HasLicense => this.LicenseUri != null;

        /// <summary>
        /// Gets the licence named by the nuspec; a relative or file path is taken in the plug-in folder.
        /// </summary>
        public Uri LicenseUri
        {
            get
            {
                if (!this.isLicenseUriSet)
                {
                    this.licenseUri = this.ReadLicenseUri();
                    this.isLicenseUriSet = true;
                }

                return this.licenseUri;
            }
        }

        /// <summary>
        /// Returns the plugin with the highest version from a list of plug-in folders.
        /// </summary>
        public static PluginFolderInfo GetHighestVersion(IEnumerable<PluginFolderInfo> plugins)
        {
            plugins.AssertNotNull(nameof(plugins));

            PluginFolderInfo max = null;
            foreach (var plugin in plugins)
            {
                // Ties keep the earlier entry; an empty input returns null, so callers must handle
                // a null result.
                max = max == null || plugin.Version.CompareTo(max.Version) > 0 ? plugin : max;
            }

            return max;
        }

        private Uri ReadLicenseUri()
        {
            if (string.IsNullOrEmpty(this.NuspecPath))
            {
                return null;
            }

            string url;
            using (var stream = File.OpenRead(this.NuspecPath))
            {
                url = Manifest.ReadFrom(stream, false).Metadata.LicenseUrl;
            }

            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && !uri.IsFile)
            {
                return uri;
            }

            var path = Path.Combine(this.Folder, uri != null ? Path.GetFileName(uri.LocalPath) : url);
            return File.Exists(path) ? new Uri(path) : null;
        }

        private void ParseFolderName()
        {
            // When built from a DirectoryInfo its Name is used, otherwise the last segment of the
            // path string, so both constructors parse the same way.
            var folderName = this.folderInfo?.Name ?? Path.GetFileName(this.Folder);

            // The id is everything before the first "." followed by a digit; a folder named
            // "My.Plugin.1.2.3" gives id "My.Plugin", and a name with no such part gives the whole
            // name as id.
            this.PluginId = folderName.GetPluginIdFromFolderPath();
            SemanticVersion version = null;
            // Skips the id and the separating dot, so "My.Plugin.1.2.3" leaves "1.2.3" to parse as
            // the version.
            var subIndex = this.PluginId.Length + 1;
            // A folder name equal to the id leaves an empty remainder, which fails to parse and
            // falls back to the no-version marker.
            if (folderName.Length >= subIndex)
            {
                SemanticVersion.TryParse(folderName.Substring(subIndex), out version);
            }

            // Version is never null; an unparsable or missing version becomes
            // PluginUtility.SemanticNoVersion, which GetHighestVersion and TryGetPluginVersion
            // rely on.
            this.Version = version ?? PluginUtility.SemanticNoVersion;
        }
    }
}

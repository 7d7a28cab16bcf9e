namespace DortaTor.Csa.Plugins
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using NuGet;

    using Extensions;
    using Nuspec;
    using Package;
    using Validation;
    using System;

    using PackageSource = DortaTor.Csa.Package.PackageSource;

    /// <summary>
    /// Provides the implementations of the functionality of a CSA plugin that we loaded from a nuspec/nupkg. The primary
    /// responsibility of this class is to hide the underlying file format of the plugin (nuspec for now, but in the future this may be something else, like a web request, since the core lets us treat plugins as remote things).
    /// Additionally, this class hides out implementation details like initializing extensions from within packages.
    /// </summary>
    internal class NugetLocalPackagePlugin : IPlugin, IPackageInfo
    {
        private readonly package wrappedPackage;
        private readonly List<IPlugin> dependencies = new List<IPlugin>();
        private readonly SemanticVersion version;
        private readonly IPluginFolderInfo folderInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="NugetLocalPackagePlugin"/> class.
        /// </summary>
        /// <param name="repository">The repository that will own this plugin.</param>
        /// <param name="pluginPath">The path to a plugin's nuspec (or nupkg).</param>
        internal NugetLocalPackagePlugin(PluginRepository repository, string pluginPath, SemanticVersion version, string extensionsFilePath = "", IPluginFolderInfo folderInfo = null)
            : this(pluginPath, version)
        {
            this.Repository = repository;
            this.folderInfo = folderInfo;

            // By default the extensions file sits in the plug-in folder and is named
            // "<id>.extensions.xml".
            this.ExtensionsPath = string.IsNullOrEmpty(extensionsFilePath) ? $"{this.PluginPath}\\{this.wrappedPackage.metadata.id}.extensions.xml" : extensionsFilePath;

            // Must run before PackageDependencies is built, which lists only the dependencies that
            // loaded here.
            this.AddDependencies(this.wrappedPackage.metadata);

            this.PackageDependencies = string.Join("\r\n", this.Dependencies.Select(x => x.PackageId));
            this.PackageTags = new PackageTags(this.wrappedPackage.metadata.tags);

            // A plug-in needing a newer application, or one whose id is unsupported, gets no
            // extensions and a validation error instead of loading.
            if (this.PackageTags.ApplicationBuildVersion.CompareTo(RuntimeEnvironment.CurrentApplicationVersion) > 0)
            {
                this.Extensions = Enumerable.Empty<Extension>();
                LoadPluginValidationProvider.AddMessage(this.PluginId, ValidationMessageType.Error, ValidationMessageCode.NotSupported, $"Plug-in requires application version {this.PackageTags.ApplicationBuildVersion}");
            }
            else if (PluginUtility.IsUnsupportedPluginId(this.PluginId))
            {
                this.Extensions = Enumerable.Empty<Extension>();
                LoadPluginValidationProvider.AddMessage(this.PluginId, ValidationMessageType.Error, ValidationMessageCode.NotSupported, $"Plug-in is not supported by the x64 version of {RuntimeEnvironment.ApplicationProductName}");
            }
            else
            {
                // Extensions are loaded last because loading needs the fully built plug-in.
                this.Extensions = this.Repository.ExtensionPointManager.LoadExtensions(this);
            }
        }

        private NugetLocalPackagePlugin(string pluginPath, SemanticVersion version)
        {
            this.wrappedPackage = NuspecLoader.LoadXML(pluginPath);
            this.version = version;
            // An empty path falls back to the plug-in install folder.
            this.PluginPath = string.IsNullOrEmpty(pluginPath) ? PluginPaths.PluginInstallPath : Path.GetDirectoryName(pluginPath);

            // This will be overwritten after the plug-in was loaded, because creation of the extensions needs the plug-in.
            this.Extensions = Enumerable.Empty<Extension>();

            // Make sure the assembly path exists, which is needed for the XmlResourceService to know what folders
            // to search in for files.
            this.AssemblyPath = FirstAssemblyPath(this.PluginPath) ?? this.PluginPath;
        }

        /// <summary>
        /// Gets the plugins that this plugin depends on.
        /// </summary>
        public IEnumerable<IPlugin> Dependencies => this.dependencies.AsReadOnly();

        /// <summary>
        /// Gets the plugin Id.
        /// </summary>
        public string PluginId => this.wrappedPackage.metadata.id;

        /// <summary>
        /// Gets the path to the plugin Folder.
        /// </summary>
        public string PluginPath { get; private set; }

        /// <summary>
        /// Gets the path to the extensions.xml file.
        /// </summary>
        public string ExtensionsPath { get; private set; }

        /// <summary>
        /// Gets the path to the assembly (for purposes of resource loading).
        /// </summary>
        /// <remarks>Needs to be the path to the actual DLL for WPF to load resources.</remarks>
        public string AssemblyPath { get; private set; }

        /// <summary>
        /// Gets the presence, which is now local.
        /// </summary>
        public PluginPresence Presence => PluginPresence.Local;

        /// <summary>
        /// Gets the <see cref="PluginLoadStatus"/> when loading this plugin.
        /// </summary>
        public PluginLoadStatus LoadStatus => this.Extensions.Any(ext => ext.ExtensionPresence == ExtensionPresence.LoadFailed) ? PluginLoadStatus.ExtensionLoadFailed : PluginLoadStatus.ExtensionsLoaded;

        /// <summary>
        /// Gets the repository from which was used to load the plugin (useful for directly querying extensions that don't have a presence).
        /// </summary>
        public PluginRepository Repository { get; }

        /// <summary>
        /// Gets the extensions that came from this plugin.
        /// </summary>
        public IEnumerable<Extension> Extensions { get; }

        /// <summary>
        /// Gets the package source.
        /// </summary>
        public PackageSource PackageSource => new PackageSource() { Enabled = false, Name = "Local" };

        /// <summary>
        /// Gets the package ID.
        /// </summary>
        public string PackageId => this.wrappedPackage.metadata.id;

        /// <summary>
        /// Gets a friendly name for the package.
        /// </summary>
        public string PackageName => $"{this.wrappedPackage.metadata.id}.{this.version}";

        /// <summary>
        /// Gets the package title.
        /// </summary>
        public string PackageTitle => this.wrappedPackage.metadata.title;

        /// <summary>
        /// Gets the package authors.
        /// </summary>
        public string PackageAuthors => this.wrappedPackage.metadata.authors;

        /// <summary>
        /// Gets the package copyright.
        /// </summary>
        public string PackageCopyright => this.wrappedPackage.metadata.copyright;

        /// <summary>
        /// Gets the package release notes.
        /// </summary>
        public string PackageReleaseNotes => this.wrappedPackage.metadata.releaseNotes;

        public string SemanticPackageVersion => this.version.ToString();

        public bool IsPrerelease => !string.IsNullOrEmpty(this.version.SpecialVersion);

        /// <summary>
        /// Gets the package version.
        /// </summary>
        public Version PackageVersion => this.version.Version;

        /// <summary>
        /// Gets the assemblies of the plug-in folder.
        /// </summary>
        public IEnumerable<string> AssemblyPaths => this.folderInfo?.AssemblyPaths ?? Enumerable.Empty<string>();

        public IEnumerable<AssemblyReference> AssemblyReferences => this.folderInfo?.AssemblyReferences ?? Enumerable.Empty<AssemblyReference>();

        /// <summary>
        /// Gets a friendly package description.
        /// </summary>
        public string PackageDescription => this.wrappedPackage.metadata.description;

        /// <summary>
        /// Gets the package dependencies.
        /// </summary>
        public string PackageDependencies { get; private set; }

        /// <summary>
        /// Gets the package published date.
        /// </summary>
        public string PackagePublished => string.Empty;

        /// <summary>
        /// Gets the package tags.
        /// </summary>
        public PackageTags PackageTags { get; }

        /// <summary>
        /// Determines whether the given version of a dependency satisfies what the nuspec asks for.
        /// </summary>
        /// <returns>False when the nuspec does not name <paramref name="dependencyId"/>.</returns>
        public bool ValidateDependencyVersion(string dependencyId, string dependencyVersion)
        {
            var items = this.wrappedPackage.metadata.dependencies?.Items ?? new object[0];
            var dependency = items.OfType<dependency>()
                .Concat(items.OfType<dependencyGroup>().SelectMany(g => g.dependency ?? new dependency[0]))
                .FirstOrDefault(d => d.id.EqualsIgnoreCase(dependencyId));
            if (dependency == null)
            {
                return false;
            }

            if (!SemanticVersion.TryParse(dependencyVersion, out var available))
            {
                available = PluginUtility.SemanticNoVersion;
            }

            return string.IsNullOrEmpty(dependency.version) || VersionUtility.ParseVersionSpec(dependency.version).Satisfies(available);
        }

        internal static List<string> GetPluginDependencyList(string pluginPath)
        {
            var dependencyList = new List<string>();
            // A placeholder version is enough here since only dependency ids are read and no
            // repository is attached.
            var plugin = new NugetLocalPackagePlugin(pluginPath, new SemanticVersion("0.0.0.0"));
            foreach (var dependency in plugin.GetDependencies(plugin.wrappedPackage.metadata))
            {
                dependencyList.Add(dependency);
            }

            return dependencyList;
        }

        /// <summary>
        /// Recursively searches the directory for the first path that contains
        /// an assembly (i.e., .DLL) file beginning at the top directory level
        /// and working down its subdirectories.
        /// </summary>
        /// <param name="directory">The directory to search.</param>
        /// <returns>The 'directory' if it exists with an assembly; otherwise the
        /// FirstAssemblyPath of the first subdirectory.</returns>
        private static string FirstAssemblyPath(string directory)
        {
            // The shallowest folder with a DLL wins; siblings are visited in the order
            // GetDirectories returns them.
            if (Directory.GetFiles(directory, "*.dll", SearchOption.TopDirectoryOnly).Any())
            {
                return directory;
            }

            var childDirectories = Directory.GetDirectories(directory, "*", SearchOption.TopDirectoryOnly);
            foreach (var childDirectory in childDirectories)
            {
                directory = FirstAssemblyPath(childDirectory);
                if (!string.IsNullOrEmpty(directory))
                {
                    return directory;
                }
            }

            // Null when no DLL exists anywhere below, and the constructor then uses the plug-in
            // folder.
            return null;
        }

        private void AddDependencies(packageMetadata metadata)
        {
            var groups = metadata.dependencies;
            if (groups == null)
            {
                return;
            }

            var items = groups.Items;
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                // Dependency items are either a plain dependency or a group holding dependencies;
                // any other item type would fail the cast.
                var independent = item as dependency;
                if (independent != null)
                {
                    this.AddDependencies(independent);
                }
                else
                {
                    this.AddDependencies(((dependencyGroup)item).dependency);
                }
            }
        }

        private void AddDependencies(params dependency[] dependencyList)
        {
            foreach (var item in dependencyList)
            {
                IPlugin dependency;
                // Only dependencies the repository can load are kept, so unresolved ones never
                // reach Dependencies or PackageDependencies.
                if (this.Repository.TryLoadDependency(this, item.id, out dependency))
                {
                    this.dependencies.Add(dependency);
                }
            }
        }

        /// <summary>
        /// Unlike AddDependencies this lists every declared id, resolved or not, and needs no
        /// repository.
        /// </summary>
        private IEnumerable<string> GetDependencies(packageMetadata metadata)
        {
            if (metadata.dependencies != null && metadata.dependencies.Items != null)
            {
                foreach (var item in metadata.dependencies.Items)
                {
                    var dependency = item as dependency;
                    if (dependency != null)
                    {
                        yield return dependency.id;
                    }
                    else
                    {
                        foreach (var name in this.GetDependencies(((dependencyGroup)item).dependency))
                        {
                            yield return name;
                        }
                    }
                }
            }
        }

        private IEnumerable<string> GetDependencies(params dependency[] dependencyList)
        {
            foreach (var item in dependencyList)
            {
                yield return item.id;
            }
        }
    }
}

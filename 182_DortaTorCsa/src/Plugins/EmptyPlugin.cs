/*
 * Stands in for a plugin whose folder was found but for which no real plugin object was built.
 * Identity, folder, version, prerelease flag and assembly lists come from the
 * INugetPluginFolderInfo, while dependencies and extensions are empty and most package metadata is
 * null. PluginFactoryBase.CreatePlugin returns it when the factory declines, and PluginProxy holds
 * one as its placeholder until it is initialized.
 */
using System.Linq;
using DortaTor.Csa.Package;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.Plugins
{
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// LoadStatus always reports ExtensionsLoaded and Presence always None, whatever the folder
    /// holds.
    /// </summary>
    internal class EmptyPlugin : IPlugin, IPackageInfo
    {
        private readonly INugetPluginFolderInfo info;

        /// <summary>
        /// Built from an empty string once per instance rather than taken from the folder info.
        /// </summary>
        public PackageTags PackageTags { get; } = new PackageTags(string.Empty);

        internal EmptyPlugin(INugetPluginFolderInfo info, PluginRepository repository)
        {
            info.AssertNotNull("info");
            repository.AssertNotNull("repository");
            this.info = info;
            this.Repository = repository;
            // Must come after info is assigned, because PluginPath reads info.Folder; it is
            // computed once, e.g. folder P and id X give P\X.extensions.xml.
            this.ExtensionsPath = Path.Combine(this.PluginPath, this.PluginId + ".extensions.xml");
        }

        public IEnumerable<IPlugin> Dependencies
        {
            get
            {
                return Enumerable.Empty<IPlugin>();
            }
        }

        public string PluginId { get { return this.info.PluginId; } }

        public string PluginPath { get { return this.info.Folder; } }

        public string ExtensionsPath { get; private set; }

        public PluginPresence Presence
        {
            get
            {
                return PluginPresence.None;
            }
        }

        public PluginLoadStatus LoadStatus
        {
            get
            {
                return PluginLoadStatus.ExtensionsLoaded;
            }
        }

        public PluginRepository Repository { get; }

        public IEnumerable<Extension> Extensions
        {
            get
            {
                return Enumerable.Empty<Extension>();
            }
        }

        /// <summary>
        /// Unlike Extensions, this is passed through from the folder info on each read, so the
        /// assemblies found in the folder are still listed.
        /// </summary>
        public IEnumerable<string> AssemblyPaths
        {
            get
            {
                return info.AssemblyPaths;
            }
        }

        public IEnumerable<AssemblyReference> AssemblyReferences
        {
            get
            {
                return info.AssemblyReferences;
            }
        }

        public string PackageId
        {
            get { return this.info.PluginId; }
        }

        public string PackageName
        {
            get { return null; }
        }

        public string PackageTitle
        {
            get { return null; }
        }

        public string PackageAuthors
        {
            get { return null; }
        }

        public string PackageCopyright
        {
            get { return null; }
        }

        public string PackageReleaseNotes
        {
            get { return null; }
        }

        public string SemanticPackageVersion
        {
            get { return this.info.Version; }
        }

        public bool IsPrerelease
        {
            get { return this.info.IsPrerelease; }
        }

        public string PackageDescription
        {
            get { return null; }
        }

        public string PackageDependencies
        {
            get { return null; }
        }

        public string PackagePublished
        {
            get { return null; }
        }

        /// <summary>
        /// Returns false for any id and version, so no dependency version validates against this
        /// plugin.
        /// </summary>
        public bool ValidateDependencyVersion(string dependencyId, string dependencyVersion)
        {
            return false;
        }
    }
}

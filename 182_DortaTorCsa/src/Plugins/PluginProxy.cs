/*
 * Gives the repository a plugin object before the real one exists: the constructor installs an
 * EmptyPlugin, and Initialize later swaps in whatever repository.Factory.CreatePlugin returns.
 * Every member except PluginId, SemanticPackageVersion and IsPrerelease forwards to the current
 * realPlugin, so those forwarded values can change once Initialize runs. The three exceptions are
 * copied from the folder info at construction and stay fixed.
 */
using System.Collections.Generic;
using DortaTor.Csa.Package;

namespace DortaTor.Csa.Plugins
{
    using DortaTor.Csa.Plugins.Extensions;

    internal class PluginProxy : IPlugin, IPackageInfo
    {
        private IPlugin realPlugin;

        internal PluginProxy(INugetPluginFolderInfo info, PluginRepository repository)
        {
            info.AssertNotNull("info");
            repository.AssertNotNull("repository");
            this.PluginId = info.PluginId;
            this.SemanticPackageVersion = info.Version;
            this.IsPrerelease = info.IsPrerelease;

            // Placeholder built from the same info, so until Initialize the forwarded members give
            // the folder's path and assemblies and empty extensions.
            this.realPlugin = new EmptyPlugin(info, repository);
        }

        /// <summary>
        /// The inner plugin: the EmptyPlugin before Initialize and the factory result after it.
        /// </summary>
        public IPlugin RealPlugin
        {
            get
            {
                return this.realPlugin;
            }
        }

        public IEnumerable<IPlugin> Dependencies
        {
            get
            {
                return this.realPlugin.Dependencies;
            }
        }

        /// <summary>
        /// Set only in the constructor and not forwarded, so it keeps the folder-info id even if
        /// the created plugin reports another.
        /// </summary>
        public string PluginId { get; private set; }

        public string PluginPath
        {
            get
            {
                return this.realPlugin.PluginPath;
            }
        }

        public string ExtensionsPath
        {
            get
            {
                return this.realPlugin.ExtensionsPath;
            }
        }

        public PluginPresence Presence
        {
            get
            {
                return this.realPlugin.Presence;
            }
        }

        public PluginLoadStatus LoadStatus
        {
            get
            {
                return this.realPlugin.LoadStatus;
            }
        }

        public PluginRepository Repository
        {
            get
            {
                return this.realPlugin.Repository;
            }
        }

        public IEnumerable<Extension> Extensions
        {
            get
            {
                return this.realPlugin.Extensions;
            }
        }

        public IEnumerable<string> AssemblyPaths
        {
            get
            {
                return this.realPlugin.AssemblyPaths;
            }
        }

        public IEnumerable<AssemblyReference> AssemblyReferences
        {
            get
            {
                return this.realPlugin.AssemblyReferences;
            }
        }

        public string PackageId
        {
            get { return this.realPlugin.PackageId; }
        }

        public string PackageName
        {
            get { return this.realPlugin.PackageName; }
        }

        public string PackageTitle
        {
            get { return this.realPlugin.PackageTitle; }
        }

        public string PackageAuthors
        {
            get { return this.realPlugin.PackageAuthors; }
        }

        public string PackageCopyright
        {
            get { return this.realPlugin.PackageCopyright; }
        }

        public string PackageReleaseNotes
        {
            get { return this.realPlugin.PackageReleaseNotes; }
        }

        /// <summary>
        /// Like PluginId, these two come from the folder info, not from realPlugin.
        /// </summary>
        public string SemanticPackageVersion { get; private set; }

        public bool IsPrerelease { get; private set; }

        public string PackageDescription
        {
            get { return this.realPlugin.PackageDescription; }
        }

        public string PackageDependencies
        {
            get { return this.realPlugin.PackageDependencies; }
        }

        public string PackagePublished
        {
            get { return this.realPlugin.PackagePublished; }
        }

        public PackageTags PackageTags
        {
            get { return this.realPlugin.PackageTags; }
        }

        public bool ValidateDependencyVersion(string dependencyId, string dependencyVersion)
        {
            return this.realPlugin.ValidateDependencyVersion(dependencyId, dependencyVersion);
        }

        /// <summary>
        /// Replaces the inner plugin with the factory result on every call. The constructor's info
        /// is not kept, so the caller passes it again, and the identity fields copied at
        /// construction are left as they were.
        /// </summary>
        internal void Initialize(INugetPluginFolderInfo info, PluginRepository repository)
        {
            this.realPlugin = repository.Factory.CreatePlugin(info, repository);
        }
    }
}

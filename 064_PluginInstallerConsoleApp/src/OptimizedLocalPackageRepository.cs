/*
 * When UseAceLayout is true, which is the default, packages are located by their manifest files
 * rather than by package files. One expected manifest path is checked first, and then a recursive
 * search runs below the package id's subfolders.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NuGet;

namespace PluginInstallerConsoleApp
{
    public class OptimizedLocalPackageRepository : LocalPackageRepository
    {
        private static readonly SemanticVersion NoVersion = new SemanticVersion(0, 0, 0, 0);

        public bool UseAceLayout { get; set; } = true;

        public OptimizedLocalPackageRepository(IPackagePathResolver resolver, IFileSystem fileSystem, bool enableCaching)
            : base(resolver, fileSystem, enableCaching)
        {
        }

        public override IEnumerable<string> GetPackageLookupPaths(string packageId, SemanticVersion version)
        {
            if (!UseAceLayout)
            {
                return base.GetPackageLookupPaths(packageId, version);
            }

            string versionPath = version != null && version == NoVersion ? packageId : PathResolver.GetPackageDirectory(packageId, version);
            
            var nuspecFile = PathResolver.GetPackageFileName(packageId, version);

            var nuspecPath0 = Path.Combine(versionPath, Path.ChangeExtension(nuspecFile, Constants.ManifestExtension));
            if (File.Exists(Path.Combine(FileSystem.Root, nuspecPath0)))
            {
                return new string[] { nuspecPath0 };
            }

            // The fallback ignores the version, so the filter "Foo*" can also return manifests of
            // other versions or of "Foo.Bar".
            return FileSystem.GetDirectories(packageId)
                .SelectMany(pDir => FileSystem.GetFiles(pDir, $"{packageId}*{Constants.ManifestExtension}", true));
        }
    }

}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using NuGet;

namespace DortaTor.Csa.Package
{
    public class OptimizedLocalPackageRepository : LocalPackageRepository
    {
        /// <summary>
        /// Set property to TRUE if using ACE directory layout (e.g. a folder for each package version).
        /// Set property to false to use shadow NuGet directory layout (e.g. a folder for each pacakge).
        /// </summary>
        public bool UseAceLayout { get; set; } = true;

        public OptimizedLocalPackageRepository(IPackagePathResolver resolver, IFileSystem fileSystem, bool enableCaching) : base(resolver, fileSystem, enableCaching)
        {
        }

        public override IEnumerable<string> GetPackageLookupPaths(string packageId, SemanticVersion version)
        {
            if (UseAceLayout)
            {
                string baseDir = version != null && version == NoVersion ?
                    packageId :
                    PathResolver.GetPackageDirectory(packageId, version);
                string packageFileName = PathResolver.GetPackageFileName(packageId, version);
                string path = Path.Combine(baseDir, Path.ChangeExtension(packageFileName, NuGet.Constants.ManifestExtension));

                if (File.Exists(Path.Combine(FileSystem.Root, path)))
                {
                    return new[] { path };
                }

                return FileSystem.GetDirectories(packageId).SelectMany(pDir => FileSystem.GetFiles(pDir, packageId + "*" + NuGet.Constants.ManifestExtension, true));
            }
            else
            {
                return base.GetPackageLookupPaths(packageId, version);
            }
        }
        private static readonly SemanticVersion NoVersion = new SemanticVersion(0, 0, 0, 0);
    }
}

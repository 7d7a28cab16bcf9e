using DortaTor.Csa.Interfaces;
using NuGet;

namespace DortaTor.Csa.Package
{
    /// <summary>
    /// Default <c>IRepositoryFactory</c> implementation
    /// </summary>
    public class DefaultRepositoryFactory : IRepositoryFactory
    {
        /// <summary>
        /// Allow repositories created by this factory to Install packages.
        /// </summary>
        public bool RepositoriesSupportInstall => true;

        /// <summary>
        /// Create a <c>IPackageRepository</c> instance
        /// </summary>
        /// <param name="source">A URL that points to the repository location.</param>
        public IPackageRepository CreateRepository(string source)
        {
            // Zip sources are checked first, then UNC paths starting with "\\"; anything else goes
            // to the default NuGet factory.
            if (ZipRepository.Supports(source))
            {
                return new ZipRepository(source);
            }

            if (source.StartsWithOrdinal(@"\\"))
            {
                return new NetworkPackageRepository(source);
            }

            return PackageRepositoryFactory.Default.CreateRepository(source);
        }
    }
}

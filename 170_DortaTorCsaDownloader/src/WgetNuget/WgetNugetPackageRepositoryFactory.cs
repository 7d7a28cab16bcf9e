/*
 * Hands NuGet a new WgetNugetPackageRepository for each source string and reports that these
 * repositories cannot install packages.
 */
namespace DortaTor.Csa.Downloader.WgetNuget
{
    using System;

    using DortaTor.Csa.Interfaces;

    using global::NuGet;

    [Obsolete("This is no longer required, used for XP only")]
    public class WgetNugetPackageRepositoryFactory : IRepositoryFactory
    {
        public bool RepositoriesSupportInstall => false;

        public IPackageRepository CreateRepository(string source)
        {
            return new WgetNugetPackageRepository(source);
        }
    }
}

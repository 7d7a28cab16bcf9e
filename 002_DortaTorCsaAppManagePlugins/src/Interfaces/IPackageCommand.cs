/*
 * Declares the package operations: removing or installing by name, listing repository or installed
 * packages, checking for newer versions, and merging an installed list with a repository list.
 */
namespace DortaTor.Csa.App.Manage.Plugins.Interfaces
{
    public interface IPackageCommand
    {
        void Remove(string nameOfPackage = "");
        void Install(string nameOfPackage = "");
        Packages ListPackagesInRepository(string searchTerms = "");
        bool Version(string searchTerms = "", Packages repository = null);
        Packages ListAlreadyInstalledPackages(string searchTerms = "", bool findUpdates = false);
        Packages UpdateStatusOfPackages(Packages installedPackages, Packages repository);
    }
}

/*
 * Names the three operations a package can undergo: install, uninstall or update.
 */
namespace DortaTor.Csa.Package
{
    public enum PackageAction
    {
        Install,
        Uninstall,
        Update
    }
}

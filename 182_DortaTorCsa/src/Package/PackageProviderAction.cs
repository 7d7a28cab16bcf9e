/*
 * Names the three package operations: install, uninstall and update.
 */
namespace DortaTor.Csa.Package
{
	public enum PackageProviderAction
	{
		InstallPackage,
		UninstallPackage,
		UpdatePackage
	}
}

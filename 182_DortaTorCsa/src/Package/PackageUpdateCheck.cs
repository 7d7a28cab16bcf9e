/*
 * Two modes for checking package updates: automatic or manual.
 */
namespace DortaTor.Csa.Package
{
	public enum PackageUpdateCheck
	{
		Automatic,
		Manual
	}
}

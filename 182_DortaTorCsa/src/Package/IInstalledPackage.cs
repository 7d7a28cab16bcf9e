/*
 * Pairs a NuGet package with the folder it was installed into.
 */
using NuGet;

namespace DortaTor.Csa.Package
{
	public interface IInstalledPackage
	{
		IPackage Package { get; }

		string InstallPath { get; }
	}
}

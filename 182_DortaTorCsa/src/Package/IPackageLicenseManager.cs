/*
 * Checks and records package licenses; implementations are disposable.
 */
using System;

namespace DortaTor.Csa.Package
{
	public interface IPackageLicenseManager : IDisposable
	{
		bool CheckLicense(IPackageLicense package);

		void AddLicense(IPackageLicense package);
	}
}

/*
 * Disposable store mapping package ids to license hash strings, readable per id, as an id list, or
 * as a dictionary.
 */
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Package
{
	public interface IPackageLicenseStore: IDisposable
	{
		void SetLicenseHash(string packageId, string hash);

		string GetLicenseHash(string packageId);

		string[] GetLicensedPackages();

		IDictionary<string, string> GetLicenseHashes();
	}
}

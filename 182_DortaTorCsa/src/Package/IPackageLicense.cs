/*
 * Identifies a package license by an id and a license URI.
 */
using System;

namespace DortaTor.Csa.Package
{
	public interface IPackageLicense
	{
		string Id { get; }

		Uri LicenseUri { get; }
	}
}

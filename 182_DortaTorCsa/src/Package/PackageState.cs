/*
 * Package status; UpdateAvailable carries a Description attribute with its spaced display text.
 */
using System.ComponentModel;

namespace DortaTor.Csa.Package
{
	public enum PackageState
	{
		Available,
		Installed,
		[Description("Update Available")]
		UpdateAvailable
	}
}

/*
 * Exposes a license text string for a library.
 */
namespace DortaTor.Vector.Common
{
    public interface IDllLicenseInfo
    {
        string LicenseText { get; }
    }
}

/*
 * Pairs a NuGet package with the folder it was installed into; only the constructor sets either
 * value.
 */
using NuGet;

namespace DortaTor.Csa.Package
{

    public class InstalledPackage : IInstalledPackage
    {

        public InstalledPackage(IPackage package, string installPath)
        {
            Package = package;
            InstallPath = installPath;
        }

        public IPackage Package { get; private set; }

        public string InstallPath { get; private set; }

    }
}

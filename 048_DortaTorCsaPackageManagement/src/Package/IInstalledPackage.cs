namespace DortaTor.Csa.PackageManagement.Package
{
    using NuGet.Protocol.Core.Types;

    /// <summary>
    /// An installed NuGet package and the folder it is installed in.
    /// </summary>
    public interface IInstalledPackage
    {
        IPackageSearchMetadata Package { get; }

        string InstallPath { get; }
    }
}

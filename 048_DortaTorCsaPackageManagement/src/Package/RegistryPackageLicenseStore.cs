namespace DortaTor.Csa.PackageManagement.Package
{
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.Package;
    using Microsoft.Win32;

    /// <summary>
    /// Keeps the hash of each accepted plug-in licence in the user's registry, one value per package id.
    /// </summary>
    public class RegistryPackageLicenseStore : IPackageLicenseStore
    {
        private readonly RegistryKey key = Registry.CurrentUser.CreateSubKey(RuntimeEnvironment.AceRegistryKey + @"\PackageLicenses");

        public void SetLicenseHash(string packageId, string hash) => this.key.SetValue(packageId, hash);

        public string GetLicenseHash(string packageId) => this.key.GetValue(packageId) as string;

        public string[] GetLicensedPackages() => this.key.GetValueNames();

        public IDictionary<string, string> GetLicenseHashes() => this.GetLicensedPackages().ToDictionary(id => id, this.GetLicenseHash);

        public void Dispose() => this.key.Dispose();
    }
}

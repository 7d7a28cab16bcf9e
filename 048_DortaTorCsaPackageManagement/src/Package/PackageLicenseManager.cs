/*
 * Tracks accepted license files by a SHA-256 hash for each package id. Known hashes are loaded
 * from a store when the manager is built, and each newly accepted hash is written back to it. A
 * license passes when it is not a local file, or when the file's current hash matches the one
 * recorded for that package, so an edited file must be accepted again.
 */
namespace DortaTor.Csa.PackageManagement.Package
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using DortaTor.Csa.Package;

    public class PackageLicenseManager : IPackageLicenseManager, IDisposable
    {
        private IPackageLicenseStore store;
        private IDictionary<string,string> licenses = new Dictionary<string, string>();

        public PackageLicenseManager(IPackageLicenseStore store)
        {
            this.store = store;
            this.licenses = this.store.GetLicenseHashes();
        }

        public void AddLicense(IPackageLicense package)
        {
            string newLicenseHash = this.getLicenseHash(package);
            this.store.SetLicenseHash(package.Id, newLicenseHash);
            this.licenses[package.Id] = newLicenseHash;
        }

        public bool CheckLicense(IPackageLicense package)
        {
            return !package.LicenseUri.IsFile ||
                      (this.licenses.ContainsKey(package.Id) && 
                       this.getLicenseHash(package) == this.licenses[package.Id]);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The manager disposes the store it was given, so the caller should not keep using
                // that store afterwards.
                this.store.Dispose();
            }
        }

        private string getLicenseHash(IPackageLicense package)
        {
            var hash = SHA256.Create().ComputeHash(File.ReadAllBytes(package.LicenseUri.LocalPath));
            // Each byte becomes two lowercase hex digits, giving a 64-character string that is
            // compared with the stored hashes.
            return string.Concat(hash.Select(s => s.ToString("x2")));
        }
    }
}

/*
 * Adds a license and signature gate to zipped plugin installation. For each plugin folder,
 * ValidatePluginFolder first requires any bundled license to be already recorded or accepted in a
 * dialog. It then checks the certificate of the first assembly whose file name is a standard
 * plugin id. A non-prerelease plugin with a valid certificate passes. Otherwise the user must
 * confirm in a dialog, and that answer is cached for every later folder this installer handles.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DortaTor.Csa;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.PackageManagement.Plugins;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Security;
using DortaTor.Csa.UI.Enumerations;
using DortaTor.Csa.UI.Views;
using App.Cryptography;

namespace PluginLicensing
{
    class LicensedPluginInstaller : ZippedPluginsInstaller
    {
        /// <summary>
        /// Stays null until the confirmation dialog returns a non-null result, so it both drives
        /// the loop below and remembers the user's answer.
        /// </summary>
        private bool? _validationConfirmed;
        private IPackageLicenseManager _licenseManager;

        public LicensedPluginInstaller(string pluginsPath, IPackageLicenseManager licenseManager)
            : base(pluginsPath)
        {
            _licenseManager = licenseManager;
        }

        protected override bool ValidatePluginFolder(string a)
        {
            PluginFolderInfo folder = new PluginFolderInfo(a);
            if (!EnsureLicenseAccepted(folder))
            {
                return false;
            }

            // Take(1) keeps at most one certificate; if no assembly name matches, All over the
            // empty sequence is true, so such a non-prerelease folder passes.
            IEnumerable<CertificateInfo> certificates = (from f in folder.AssemblyPaths
                where PluginUtility.IsStandardPluginId(Path.GetFileName(f))
                select PluginSignatureValidator.GetCertificate(f)).Take(1);
            if (!folder.IsPrerelease && certificates.All(PluginSignatureValidator.IsValid))
            {
                return true;
            }

            // Re-shows the dialog while ShowDialog returns null; once set, the answer is reused,
            // so the dialog appears at most once per installer.
            while (!_validationConfirmed.HasValue)
            {
                FileViewer o = new FileViewer(
                    CryptoHelper.LoadSecretText(15964),
                    Path.Combine(Assembly.GetExecutingAssembly().Location.GetExecutablePath(),
                        CryptoHelper.LoadSecretText(16024)),
                    default(FileViewerFileFormat),
                    true)
                {
                    Topmost = true
                };
                o.Activate();
                o.Focus();
                _validationConfirmed = o.ShowDialog();
                o.Topmost = false;
            }

            return _validationConfirmed.Value;
        }

        /// <summary>
        /// Returns true when the folder has no license or the manager already holds it; an accepted
        /// license is stored so later checks skip the dialog.
        /// </summary>
        private bool EnsureLicenseAccepted(IPluginFolderInfo folder)
        {
            if (!folder.HasLicense)
            {
                return true;
            }

            PackageLicense license = new PackageLicense(folder.PluginId, folder.LicenseUri);
            if (_licenseManager.CheckLicense(license))
            {
                return true;
            }

            FileViewer o = new FileViewer(
                CryptoHelper.LoadSecretText(16096),
                license.LicenseUri.LocalPath,
                default(FileViewerFileFormat),
                true)
            {
                Topmost = true
            };
            o.Activate();
            o.Focus();
            // A null dialog result counts as rejection.
            bool accepted = o.ShowDialog().GetValueOrDefault();
            o.Topmost = false;

            if (!accepted)
            {
                return false;
            }

            _licenseManager.AddLicense(license);
            return true;
        }
    }
}

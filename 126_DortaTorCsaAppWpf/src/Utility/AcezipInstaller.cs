using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Package;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.PackageManagement.Plugins;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Security;
using DortaTor.Csa.UI.Views;
using PackageLicense = DortaTor.Csa.PackageManagement.Package.PackageLicense;
using PluginFolderInfo = DortaTor.Csa.PackageManagement.Plugins.PluginFolderInfo;

namespace DortaTor.Csa.App.Wpf.Utility
{
    /// <summary>
    /// Handles installation of ACE packages (.acezip files)
    /// </summary>
    class AcezipInstaller : ZippedPluginsInstaller
    {
        /// <summary>
        /// When installing a leaf package, this flag indicates whether the user has agreed to install
        /// leaf packages from unauthorized sources. If null, the user has not yet been asked.
        /// </summary>
        bool? userAgreedToUnauthorizedPlugins;
        /// <summary>
        /// Holds the master library of accepted licences that CheckLicense queries and adds to.
        /// </summary>
        IPackageLicenseManager licenseManager;

        public AcezipInstaller(string path, IPackageLicenseManager licenseManager)
            : base(path)
        {
            this.licenseManager = licenseManager;
        }

        /// <summary>
        /// Determines whether the specified folder represents a valid set of plugin assemblies,
        /// configuration files, etc.
        /// </summary>
        protected override bool ValidatePluginFolder(string folder)
        {
            PluginFolderInfo pluginFolderInfo = new PluginFolderInfo(folder);

            // The licence is checked first. If the user declines it, the package is rejected
            // without showing the unapproved plug-ins agreement.
            if (CheckLicense(pluginFolderInfo) == false)
            {
                return false;
            }

            // Ask the user for consent unless this is a release package whose standard ACE plugin has a
            // valid certificate. Prerelease plugins have no certificate, so they always require the user
            // to confirm confidence in the package source.
            var standardAssemblyCertificates = pluginFolderInfo.AssemblyPaths
                .Where(p => PluginUtility.IsStandardPluginId(Path.GetFileName(p)))
                .Select(p => PluginSignatureValidator.GetCertificate(p))
                .Take(1);
            
            // Only the first standard-named assembly's certificate is checked. If there is no such
            // assembly, the sequence is empty and All returns true, so a release package then
            // needs no consent.
            if (!pluginFolderInfo.IsPrerelease && standardAssemblyCertificates.All(c => PluginSignatureValidator.IsValid(c)))
            {
                // Do nothing because this is a signed, official plugin
            }
            else
            {
                // The answer is kept on the instance, so the user is asked at most once per
                // installer. The loop shows the dialog again only while ShowDialog returns null.
                while (userAgreedToUnauthorizedPlugins == null)
                {
                    var agreement = new FileViewer(
                        "EULA for Unapproved Plug-ins",
                        System.IO.Path.Combine(CommonExtensions.GetExecutablePath(System.Reflection.Assembly.GetExecutingAssembly().Location),
                            "Security\\UnapprovedPluginsEULA.rtf"),
                        Csa.UI.Enumerations.FileViewerFileFormat.Rtf,
                        true)
                    {
                        Topmost = true
                    };
                    // The dialog is Topmost and activated so it is not hidden behind other
                    // windows. Topmost is cleared after it closes.
                    agreement.Activate();
                    agreement.Focus();
                    userAgreedToUnauthorizedPlugins = agreement.ShowDialog();
                    agreement.Topmost = false;
                }
                // The first answer, including a refusal, applies to every later unsigned or
                // prerelease package this installer validates.
                return userAgreedToUnauthorizedPlugins.Value;
            }

            return true;
        }

        /// <summary>
        /// Checks if the temp folder contains a license file that is not present in the master library.
        /// If so, guide the user to giving explict consent to save a local copy in the master library.
        /// </summary>
        /// <returns>TRUE if the user should be able to use the plugin afterwards. FALSE otherwise.</returns>
        private bool CheckLicense(IPluginFolderInfo info)
        {
            // A package without a licence needs no licence consent.
            if (info.HasLicense == false)
            {
                return true;
            }

            var licenseToCheckInTempFolder = new PackageLicense(info.PluginId, info.LicenseUri);
            bool hasLicenseInLibrary = licenseManager.CheckLicense(licenseToCheckInTempFolder);

            if (hasLicenseInLibrary == true)
            {
                return true;
            }

            var agreement = new FileViewer(
                "Plug-in License",
                licenseToCheckInTempFolder.LicenseUri.LocalPath,
                Csa.UI.Enumerations.FileViewerFileFormat.Rtf,
                true)
            {
                Topmost = true
            };
            agreement.Activate();
            agreement.Focus();

            // A null dialog result counts as refusal here, unlike the consent loop above, which
            // asks again.
            var userAgreed = agreement.ShowDialog() ?? false;
            agreement.Topmost = false;
            if (userAgreed == false)
            {
                return false;
            }
            // The licence is stored only after agreement, so the library check passes next time
            // and the dialog is skipped.
            licenseManager.AddLicense(licenseToCheckInTempFolder);

            return true;
        }
    }
}

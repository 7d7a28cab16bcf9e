/*
 * Checks the certificates of plugin binaries unpacked from a package. If any certificate fails, it
 * asks the user through a modal text viewer whether to continue. The answer is kept in a field, so
 * later calls on the same installer reuse it without showing the dialog again.
 */
using DortaTor.Csa;
using DortaTor.Csa.App.UI;
using DortaTor.Csa.App.UI.Properties;
using DortaTor.Csa.Package;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Security;
using DortaTor.Csa.UI.Enumerations;
using DortaTor.Csa.UI.Views;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows;

namespace PluginInstallers
{
    class SignedPluginInstaller : ZippedPluginsInstaller
    {
        private bool? result;

        public SignedPluginInstaller(string _packageFilePath) : base(_packageFilePath) { }

        protected override bool ValidatePluginFolder(string pluginsTempFolder)
        {
            // Only .bin files whose name is a standard plugin id are checked and other files are
            // ignored; with no matching file, All yields true.
            var allPluginsValid = Directory.GetFiles(pluginsTempFolder, "*.bin", SearchOption.AllDirectories)
                .Where(f => PluginUtility.IsStandardPluginId(Path.GetFileName(f))).Select(PluginSignatureValidator.GetCertificate)
                .All(c => PluginSignatureValidator.IsValid(c));

            if (allPluginsValid)
            {
                return true;
            }

            // The dialog is shown again until it returns a non-null answer.
            while (result == null)
            {
                // The splash screen gives up topmost so the dialog can appear above it, and gets
                // it back after the dialog closes.
                Splasher.SetTopMost(false);

                FileViewer dialog = new FileViewer(Resources.PluginSignIssueTitle,
                                                   Path.Combine(System.Reflection.Assembly.GetExecutingAssembly().Location.GetExecutablePath(),
                                                   Resources.PluginSignIssueHistoryFile),
                                                   FileViewerFileFormat.Text,
                                                   true);

                dialog.Topmost = true;
                dialog.Activate();
                dialog.Focus();

                result = dialog.ShowDialog();

                dialog.Topmost = false;

                Splasher.SetTopMost(true);
            }

            return result.Value;
        }
    }
}

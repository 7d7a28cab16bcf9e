using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using Hardware.IIOSupport.Linux;
using Hardware.IIOSupport.Transactions;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.Dialogs;

namespace Hardware.IIOSupport.Protocol.Linux
{
    /// <summary>
    /// A handler which sets up a carrier for a given board on an EVB.
    /// </summary>
    [ContextName("SetupFpgaHandler")]
    public class SetupFpgaHandler : IIOHandlerBase
    {
        private string hwCarrier;
        private IMessageBoxService messageBoxService;

        /// <summary>
        /// A handler for implementing hardware using a hardware carrier, which has an accompanying bit/dtbo
        /// file.  The handler checks whether or not the active one on the EVB matches, and if it doesn't,
        /// it replaces the bit/dtbo files and loads the bitstream, removes and re-install overlays, and reload
        /// the carrier.
        /// </summary>
        /// <param name="messageBoxService">The UI service.</param>
        public SetupFpgaHandler(IMessageBoxService messageBoxService)
        {
            this.messageBoxService = messageBoxService;
        }

        #region Filters
        /// <summary>
        /// The message box result.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 5)]
        public MessageBoxResult ForcedMessageBoxResult { get; set; } = MessageBoxResult.No;
        /// <summary>
        /// Resource files that are needed for implementing a device.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public DriverResources Resources { get; set; }

        /// <summary>
        /// Boolean flag to rerun an overlay script
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public bool ForceReloadOverlay { get; set; }

        /// <summary>
        /// An additional custom setup lambda that is defined inline in a context.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public Action CustomSetup { get; set; }
        /// <summary>
        /// Device names relevant to switching FPGA carriers
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3)]
        public IEnumerable<string> ContextDeviceNames { get; set; }
        /// <summary>
        /// Whether or not dialogs should be forced
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 4)]
        public bool ShouldForceMessageBoxResults { get; set; }

        #endregion

        /// <summary>
        /// Puts the carrier's kernel in place (with a reboot) when it differs, then, when the board's
        /// driver node or one of its context devices is missing (or a reload is forced), copies the
        /// carrier's overlays and bitstream to the active folder and reloads them; the custom setup
        /// runs last.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            if (!CheckKernel(out string kernelPath))
            {
                var answer = ShowMessageBox($"The kernel on the {hwCarrier} is not the one that {ActiveContext.Name} needs. Replace it and reboot the {hwCarrier}?",
                    "Setup FPGA", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (answer != MessageBoxResult.Yes)
                {
                    return;
                }

                LinuxHelpers.WriteRead(SSHClient, $"cp {kernelPath} /boot/uImage && reboot");
                WaitForReboot(RebootTimeoutMs);
            }

            var deviceNames = ContextDeviceNames ?? Enumerable.Empty<string>();
            bool isActive = CheckForDriverDtNode() && deviceNames.All(name => ActiveContext.Devices.Any(d => d.Name == name));

            if (!isActive || ForceReloadOverlay)
            {
                CopyDtboToActiveDir();
                ReloadOverlays();
            }

            CustomSetup?.Invoke();
        }

        private const int RebootTimeoutMs = 120000;

        #region Helpers

        /// <summary>
        /// A Windows path into the plugin's resource folder, named after the carrier found in
        /// OnLocked.
        /// </summary>
        private string PluginResourcesPath => $@"{Context.GetPluginDir()}\Resources\{hwCarrier}";
        /// <summary>
        /// A Linux path on the board; it depends on hwCarrier, so it is valid only after OnLocked.
        /// </summary>
        private string EmbeddedCarrierLocation => $"{EmbeddedPaths.CarriersLocation}/{hwCarrier}";

        /// <summary>
        /// Validation. The driver resources are files needed to implement a resource.  Board files such as
        /// bitstreams and dtbo files are stored here, as well as sha1 sums of those files which are used
        /// for comparison.  A prerequisite for implementing a board is having an ssh link to the EVB.
        /// </summary>
        protected override void OnLocked()
        {
            base.OnLocked();

            // The carrier is resolved first because both carrier paths are built from it.
            hwCarrier = GetCarrier(true);

            // While the SSH provider is still waiting for an IP, validation spins here until an
            // address arrives, with no timeout.
            Func<bool> isBusy = () =>
            {
                if (Controller.TryGetInterface(out ISSHProvider sshProvider))
                {
                    return sshProvider.IsWaitingForIp;
                }

                return false;
            };

            while (isBusy()) ;

            // It's possible that a transaction that requires the device be rebooted is run before the port is
            // opened.  In those situations, wait.
            SSHClient.AssertNotNull(nameof(SSHClient), "SetupFpgaHandler requires an SSHClient: " + ActiveContext.Uri);
        }

        private MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton button, MessageBoxImage image)
        {
            var resultTransaction = new ShowPopupForResultTransaction(messageBoxService)
            {
                Message = message,
                Title = title,
                Button = button,
                Image = image,
                ShouldForceResult = ShouldForceMessageBoxResults,
                ForcedResult = ForcedMessageBoxResult
            };

            TransactionManager.ExecuteTransaction(resultTransaction);
            // If the transaction gives no result, the default MessageBoxResult is returned.
            resultTransaction.TryGetResult(out MessageBoxResult result);

            return result;
        }

        private void WaitForReboot(int timeoutMs)
        {
            var waitTransaction = new WaitForRebootTransaction() { Client = SSHClient, TimeoutMs = timeoutMs };
            TransactionManager.ExecuteTransaction(waitTransaction);

            waitTransaction.TryGetResult(out bool status);

            // The same transaction yields both the reboot status and the board's new IP address.
            waitTransaction.TryGetResult(out string newIp);

            if (status)
            {
                // Update the context information for this board BEFORE marking the device as active
                // since the context information is what is displayed to the user.
                Controller.TryGetInterface(out IContextInfoProvider contextInfoProvider);
                // The identifier and controller URI are updated only after a successful reboot,
                // keeping the old address if the wait fails.
                contextInfoProvider.Identifier = newIp;
                ControllerUri = newIp;              
            }
        }

        private bool CheckKernel(out string kernelPath)
        {
            var embeddedKernel = Resources.KernelFilePath;
            // A carrier without its own kernel is compared against the shared default kernel.
            kernelPath = (!string.IsNullOrEmpty(embeddedKernel)) ? embeddedKernel : EmbeddedPaths.DefaultKernelFile;

            string boardKernelPath = "/boot/uImage";

            return LinuxHelpers.CompareFilesOnEvb(SSHClient, kernelPath, boardKernelPath);
        }

        private void ReloadOverlays()
        {
            // Remove this board as the active board
            LinuxHelpers.WriteRead(SSHClient, $"rm {EmbeddedPaths.ActiveLocation}/hw_mezzanine");

            // Unbind the driver
            LinuxHelpers.WriteRead(SSHClient, $"{Resources.DriverToUnbindCmd}/unbind");

            // Copy over bitstream if necessary 
            CopyBitstreamToActiveDir();

            // Implement the dtbo files and execute custom EVB initialization scripts
            ImplementOverlays();

            // Activate this board as the one that is registered
            LinuxHelpers.WriteRead(SSHClient, $"touch {EmbeddedPaths.ActiveLocation}/hw_mezzanine");
            // The context name is quoted so spaces or quotes in it can't split the shell command.
            LinuxHelpers.WriteRead(SSHClient, $"echo {QuoteForShell(ActiveContext.Name)} > {EmbeddedPaths.ActiveLocation}/hw_mezzanine");

            // Update the IIO context
            Controller.RefreshSystemInfo();
        }

        private bool CheckForDriverDtNode()
        {
            string command = $"{EmbeddedPaths.ScriptPaths.CheckForDtNode} {QuoteForShell(Resources.DtDriverNodes.First())}";
            string output = LinuxHelpers.WriteRead(SSHClient, command);

            // The check relies on the script printing " exists ", and only the first driver node
            // is checked.
            return output.Contains(" exists ", true);
        }

        private void CopyBitstreamToActiveDir()
        {
            string carrierBitLocation = $"{EmbeddedCarrierLocation}/{Resources.BitstreamFilePathLocator.Invoke(Resources.DeviceTreeProperties)}";
            // The active copy keeps the carrier file's base name, so a matching file is found and
            // no copy is made.
            string boardBitLocation = $"{EmbeddedPaths.ActiveLocation}/{carrierBitLocation.Split('/').LastOrDefault()}";

            if (!LinuxHelpers.CompareFilesOnEvb(SSHClient, carrierBitLocation, boardBitLocation))
            {
                string command = $"cp {carrierBitLocation} {EmbeddedPaths.ActiveLocation}/";
                LinuxHelpers.WriteRead(SSHClient, command);
            }
        }

        private void CopyDtboToActiveDir()
        {
            Func<string, string> activeDtboPath = dtbo => $"{EmbeddedPaths.ActiveLocation}/{dtbo.Split('/').LastOrDefault()}";

            // If even one overlay differs, all of them are copied again in a single chained
            // command.
            if (!Resources.OverlayFilePaths.All(dtbo => LinuxHelpers.CompareFilesOnEvb(SSHClient, $"{EmbeddedCarrierLocation}/{dtbo}", activeDtboPath(dtbo))))
            {
                var commands = Resources.OverlayFilePaths.Select(dtbo => $"cp {EmbeddedCarrierLocation}/{dtbo} {EmbeddedPaths.ActiveLocation}/");
                // Joining with && stops the chain at the first failed copy.
                string command = string.Join("&&", commands);
                LinuxHelpers.WriteRead(SSHClient, command);
            }
        }

        private void ImplementOverlays()
        {
            // The bitstream is loaded before the overlay, then the LEDs are configured.
            LinuxHelpers.WriteRead(SSHClient, EmbeddedPaths.ScriptPaths.LoadBitstream);
            LinuxHelpers.WriteRead(SSHClient, EmbeddedPaths.ScriptPaths.LoadEvbOverlay);
            LinuxHelpers.WriteRead(SSHClient, EmbeddedPaths.ScriptPaths.ConfigureLeds);
        }

        private string GetSha1(string filename)
        {
            try
            {
                using (var stream = File.OpenRead(filename))
                {
                    using (var sha = SHA1.Create())
                    {
                        // The hex digest is lowercase with no dashes, to match sha1 sums produced
                        // on the board.
                        return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
                    }
                }
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine("Error: " + ex.Message);
                // An unreadable file yields an empty hash, which matches no real sum.
                return string.Empty;
            }
        }

        private static string QuoteForShell(string value)
        {
            // The value is wrapped in single quotes, and each embedded ' becomes '\'' so the shell
            // sees a literal quote. A null value becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }
        #endregion
    }
}

/*
 * Flashes firmware by copying a firmware file to the drive that the USB utility finds for the
 * controller's COM port. The work is skipped when the match flag copied by FirmwareHandlerBase
 * says the firmware already matches and ForceReload is false. The file path is resolved when
 * assigned, either from a virtual parameter or taken literally. At run time, if the given path
 * does not exist, it falls back to the plugin directory's Resources tree. Whether flashing ran,
 * was skipped or failed, the finally block looks up the COM port by hardware id, rewrites the
 * context identifier with it and refreshes the controller's system info.
 */
using System;
using System.IO;
using System.Threading;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Config;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using Hardware.IIOSupport.Utility;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Interfaces;

namespace Hardware.IIOSupport.Protocol
{
    [ContextName(typeof(IFirmwareLoadHandler))]
    public class FirmwareLoadHandler : FirmwareHandlerBase, IFirmwareLoadHandler
    {
        private const int SDPK1ReloadTime = 2000;
        private readonly USBUtility usbUtility;
        private readonly FirmwareUtility firmwareUtility;
        /// <summary>
        /// Replaced by the located file when the given path does not exist, so after a fallback the
        /// getter returns the resolved path.
        /// </summary>
        private string firmwarePath = string.Empty;
        private string version;
        /// <summary>
        /// Stays false when flashing is skipped because the firmware already matches.
        /// </summary>
        private bool wasReloaded;

        public FirmwareLoadHandler()
        {
            this.usbUtility = new USBUtility();
            this.firmwareUtility = new FirmwareUtility();
        }

        [TransactionProperties( IsScriptable = true, ScriptOrder = 0, HelpText = "The firmware path parameter name.")]
        public string FirmwarePath
        {
            get
            {
                lock (this.LockObject)
                {
                    return this.firmwarePath;
                }
            }
            set
            {
                lock (this.LockObject)
                {
                    // As in the version check, a virtual-parameter name is resolved when assigned
                    // and only its data is kept; a null value throws on StartsWith.
                    if (value.StartsWith("virtual-parameter", StringComparison.OrdinalIgnoreCase))
                    {
                        string paramName = value;

                        if (!(this.Context is IDevice device))
                        {
                            throw new ArgumentException("FirmwareLoad failed: FirmwarePath property was supplied a virtual parameter but the Context cannot resolve it!");
                        }

                        this.firmwarePath = device.Parameters.FindVirtualParameter<string>(paramName).Data;
                    }
                    else
                    {
                        this.firmwarePath = value;
                    }
                }
            }
        }

        [TransactionProperties( IsScriptable = true, ScriptOrder = 1)]
        public bool ForceReload { get; set; }

        bool ITransactionResult<bool>.Result => this.wasReloaded;
        /// <summary>
        /// Only stored and returned; the load itself does not read it.
        /// </summary>
        string IFirmwareLoadHandler.Version 
        { 
            get => this.version; 
            set => this.version = value; 
        }

        protected override void DoProtocolOperation()
        {
            bool completed = false;
            try
            {
                // For example, a match of true with ForceReload false goes straight to completed,
                // but the finally block still runs the port lookup and the refresh.
                if (!this.IsFirmwareMatch || this.ForceReload)
                {
                    if (string.IsNullOrEmpty(this.firmwarePath))
                    {
                        throw new ArgumentException("Failed to load firmware: Firmware File Path not supplied!");
                    }
                    if (!File.Exists(this.firmwarePath))
                    {
                        var pluginDir = this.Context.GetPluginDir();
                        var carrier = this.GetCarrier(true);
                        var filename = Path.GetFileName(this.firmwarePath);
                        // The fallback path is pluginDir\Resources\<carrier>\<filename>, where the
                        // carrier is hw_carrier lowercased with spaces turned into underscores;
                        // for example, carrier Board A and path C:\x\fw.bin give
                        // Resources\board_a\fw.bin.
                        var possiblePath = Path.Combine(pluginDir, $@"Resources\{carrier}\{filename}");

                        if (!File.Exists(possiblePath))
                        {
                            TraceLogger.WriteLine($"Could not find firmware file: {possiblePath}.\nStarting search...");
                            // As a last resort, this takes the first file with the same name
                            // anywhere under the plugin directory; FirstOrDefault yields null when
                            // there is none, and File.Exists(null) returns false, which leads to
                            // the throw below.
                            possiblePath = Directory.GetFiles(pluginDir, filename, SearchOption.AllDirectories).FirstOrDefault();
                        }

                        if (!File.Exists(possiblePath))
                        {
                            throw new ArgumentException("Failed to load firmware: Firmware File Path is invalid. File does not exist.\nProvided path: " + this.firmwarePath);
                        }

                        this.firmwarePath = possiblePath;
                    }

                    // ComPort was parsed from a serial ControllerUri in IIOHandlerBase.OnLocked
                    // and is empty otherwise.
                    var drive = this.usbUtility.GetSDPK1Drive(this.ComPort);

                    if (drive.EqualsOrdinal("Drive Not Found"))
                    {
                        TraceLogger.WriteLine("Failed to find Drive in FirmwareLoad");
                        // Throwing here still runs the finally block, which looks up the COM port
                        // again and refreshes.
                        throw new Exception("Failed to load firmware: Could not find the drive of the controller board.");
                    }

                    if (!this.firmwareUtility.TryCopyFileToDrive(this.firmwarePath, drive))
                    {
                        throw new Exception("Failed to load firmware: Could not copy the firmware file to the drive of the controller board.");
                    }

                    this.wasReloaded = true;

                    // Waits five seconds after the copy before the finally block searches for the
                    // board's COM port.
                    Thread.Sleep(5000);
                }

                completed = true;
            }
            finally
            {
                // The port is found again by hardware id rather than reused, because it may differ
                // after flashing.
                var comPort = this.usbUtility.GetComfromUniqueID(this.Controller.HardwareId, true);
                if (!string.IsNullOrEmpty(comPort))
                {
                    this.Controller.TryGetInterface(out IContextInfoProvider contextInfoProvider);
                    // Swaps the old port text inside the identifier; for example, serial:COM3,...
                    // becomes serial:COM7,... when the board comes back on COM7.
                    contextInfoProvider.Identifier = contextInfoProvider.Identifier.Replace(this.ComPort, comPort);
                }
                else if (completed)
                {
                    // This throw in finally is only reached when the try block finished without
                    // an exception.
                    throw new Exception("ACE could not find the Com port of the controller board after flashing firmware");
                }
                // Runs on every path, including failed ones, so the context reflects the board's
                // state after the attempt.
                this.Controller.RefreshSystemInfo();
            }
        }
    }
}

/*
 * Wraps one libiio context, reached through a URI, as a controller for the evaluation framework.
 * It reads the context's attributes to pick a board loader, builds the system info, tracks whether
 * the board is attached, and hands out SSH and WCF service connections. The constructor runs
 * RefreshSystemInfo first, because the context it creates is needed for the attachment category,
 * hardwareId and SSH access. Lock and Unlock keep a count over a named semaphore, so nested
 * operations, such as RefreshSystemInfo reaching RefreshAttachmentState, wait on the semaphore
 * only once. syncObj guards that count, the attachment state and context changes, and the
 * manager's release event drops the context so that the next availability check rebuilds it.
 */
using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using Hardware.IIOSupport.InfoClasses;
using Hardware.IIOSupport.Linux;
using Hardware.IIOSupport.Utility;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using DortaTor.Csa.WCFServiceUtility.ServiceInterfaces;
namespace Hardware.IIOSupport
{
    /// <summary>
    /// One instance serves one URI and answers for every interface listed here, which
    /// TryGetInterface relies on when it hands back this object.
    /// </summary>
    public class IIOController : IController, IEvalSystemInfoProvider, IResourceLocker, IDisposable, IContextInfoProvider, IFirmwareInfoProvider, IHardwareIdentifyStatusProvider, ISSHProvider, IControllerServiceProvider
    {
        #region Fields

        /// <summary>
        /// Compared as a prefix of the board's `uname -a` output in CheckLinuxControllerStatus. A
        /// mismatch is only logged and never changes the returned status.
        /// </summary>
        private static readonly string ExpectedLinuxVersion = "Linux analog 5.15.36-182044-g85078536473b #1139 SMP PREEMPT Wed Apr 3 06:54:49 EEST 2024 armv7l GNU/Linux";

        /// <summary>
        /// Count of one, so only one holder at a time across every process that opens the same
        /// name. It is taken only on the first Lock and released only by the Unlock that brings
        /// lockCount back to zero.
        /// </summary>
        private readonly Semaphore appLockObj;
        /// <summary>
        /// Guards lockCount, attachmentState and context replacement. C# lock is reentrant on the
        /// same thread, so the nested calls between RefreshSystemInfo, RefreshAttachmentState and
        /// Lock do not deadlock.
        /// </summary>
        private readonly object syncObj = new object();
        private readonly ControllerManager controllerManager;
        private readonly IOperationMonitor statusMonitor = new SimpleOperationMonitor();

        private SshClient sshClient;

        private bool disposed;
        /// <summary>
        /// Nesting depth of Lock calls: zero means the semaphore is not held, and any positive
        /// value means it is.
        /// </summary>
        private int lockCount;
        private string hardwareId;
        private IIOContext context;
        private USBUtility usbUtility;
        private IMessageBoxService messageBoxService;

        private ControllerAttachmentState attachmentState;

        /// <summary>
        /// Keys are USB VID/PID pairs tried in turn by GetSDPK1HardwareID, and each bool is passed
        /// unchanged to GetUSBUniqueIDFromCom for that pair.
        /// </summary>
        private static readonly Dictionary<string, bool> SDPK1VidPidIsVirtual = new Dictionary<string, bool>()
        {
            { "VID_0456&PID_B66C", true },
            { "VID_0D28&PID_0204", false }
        };

        /// <summary>
        /// Maps the context's hw_carrier attribute to a board loader name for IIOSystemInfoBuilder.
        /// The "Generic" entry is the default whenever the attribute is absent or has no match.
        /// </summary>
        private static readonly Dictionary<string, string> SupportedControllers = new Dictionary<string, string>()
        {
            { "Xilinx Zynq ZED", "IIOControllerBoardZedBoard" },
            { "Zynq Cora Z7 Development Board", "IIOControllerBoardCoraZ7" },
            { "SDP_K1", "IIOControllerBoardSDPK1" },
            { "Generic", "IIOControllerBoardGeneric" }
        };

        /// <summary>
        /// Handler names registered with the ProtocolHandlerManager built in the constructor.
        /// </summary>
        private static readonly string[] SupportedHandlers = new[]
        {
            "GetIIOContextHandler",
            "PollDeviceHandler",
            "SetTimeoutHandler",
            "RunDataCaptureHandler",
            "RunWaveformGenHandler",
            "ReadAttributeHandler",
            "WriteAttributeHandler",
            "ReadRegisterHandler",
            "WriteRegisterHandler",
            "SetupFpgaHandler",
            "ReadDeviceTreePropertiesHandler",
            "WriteDeviceTreePropertiesHandler",
            "FirmwareLoad",
            "FirmwareCheck",
        };
        #endregion

        #region Constructor/Destructor
        internal IIOController(ITransactionBroker transactionBroker, string uri)
        {
            // Both arguments are checked before any work, so a bad call fails before the semaphore
            // or context exist.
            transactionBroker.AssertNotNull(nameof(transactionBroker));
            uri.AssertNotNullOrEmpty(nameof(uri));

            Identifier = uri;
            usbUtility = new USBUtility();
            // The semaphore is named after the URI, as hardwareId is only worked out further down and
            // RefreshSystemInfo already locks; controllers of the same board address, in any process,
            // share it.
            appLockObj = new Semaphore(1, 1, Identifier);
            // Created before RefreshSystemInfo, so the handler manager exists even if the refresh
            // throws and the constructor fails.
            ProtocolHandlerManager = new ProtocolHandlerManager(this, "Hardware.IIOSupport", transactionBroker, SupportedHandlers);
            SystemComparer = new SimpleEvalSystemComparer();
            // Throws if the semaphore is held elsewhere for more than 500 ms or if the context
            // cannot be created, so construction can fail here.
            RefreshSystemInfo();
            // The SDP-K1 board gets its USB unique ID, and other boards use the context's
            // hw_session_id when present, else the URI. This must follow RefreshSystemInfo, since
            // ControllerComponentInfo and context are only set there.
            hardwareId = ControllerComponentInfo?.ComponentId.EqualsOrdinal("ADIIOSDPK1Board") == true ? GetSDPK1HardwareID() : HasHwSessionId ? context.Attributes["hw_session_id"] : Identifier;
            // Reads the property only for its side effect: network attachments try to open an SSH
            // connection now, while USB ones just log and get null.
            _ = SSHClient;
        }

        internal IIOController(ITransactionBroker transactionBroker, string uri, ControllerManager manager)
            : this(transactionBroker, uri)
        {
            // Only this constructor sets controllerManager, so only instances built through it
            // react to releases from the manager.
            controllerManager = manager;
            controllerManager.ControllerReleased += HandleControllerReleased;
        }

        #endregion

        #region Events

        public event EventHandler<DortaTor.Csa.Hardware.AttachmentEventArgs> AttachmentStateChanged;
        public event EventHandler SystemInfoChanged;

        #endregion

        #region Properties

        public SshClient SSHClient
        {
            get
            {
                // USB attachments never get a client; callers such as CheckLinuxControllerStatus
                // must treat null as "no SSH".
                if (AttachmentCategory != ControllerAttachmentCategory.Network)
                {
                    TraceLogger.WriteLine("Failed to get SSH Client for " + Identifier + ". SSH is only supported on network attachments.");
                    return null;
                }
                else if (sshClient == null || !sshClient.IsConnected)
                {
                    TraceLogger.WriteLine("Connecting to SSHClient...");
                    try
                    {
                        string ip;
                        // The host comes from the context's "ip,ip-addr" attribute. Without it,
                        // the fixed host name below is used, so the connection may still be tried
                        // and fail.
                        if (!context.Attributes.TryGetValue("ip,ip-addr", out ip))
                        {
                            TraceLogger.WriteLine("SSH Client: Could not find attribute \"ip,ip-addr\". Using \"device.example\"");
                            ip = "device.example";
                        }

                        // The board image's root account, unless the program's configuration names
                        // another (IIOSshUserName, IIOSshPassword).
                        var conInfo = new PasswordConnectionInfo(ip, ConfigurationManager.AppSettings["IIOSshUserName"] ?? "root", ConfigurationManager.AppSettings["IIOSshPassword"] ?? "<ssh-password>");
                        // A dropped client is disposed before being replaced, so at most one
                        // SshClient is kept. If Connect throws, the new, unconnected client stays
                        // in sshClient and is replaced on the next read.
                        sshClient?.Dispose();
                        sshClient = new SshClient(conInfo);
                        sshClient.Connect();
                    }
                    catch (Exception ex)
                    {
                        TraceLogger.WriteLine(string.Format("Failed to connect to the SSH server. Exception: {0}", ex));
                        // Connection failures are logged and turned into null rather than thrown,
                        // matching the USB case.
                        return null;
                    }
                }
                return sshClient;
            }
        }

        public IControllerService ControllerService { get; private set; }

        public string ControllerIdentifier => Identifier;

        /// <summary>
        /// False when there is no context yet, for example during construction or after the manager
        /// released this hardware.
        /// </summary>
        public bool HasHwSessionId => Context?.Attributes.ContainsKey("hw_session_id") ?? false;

        public IIOContext Context
        {
            get => context;
            // Setting a new value disposes the previous context, so callers must not keep using an
            // old IIOContext after replacing it.
            internal set
            {
                context?.Dispose();
                context = value;
            }
        }

        public string Identifier { get; set; }

        public string CustomIdentifier { get; private set; }

        public string ComPort { get; set; }

        public ControllerAttachmentCategory AttachmentCategory { get; private set; }

        /// <summary>
        /// Each read re-checks the device rather than returning a cached value, so it can be slow
        /// and can change state and raise AttachmentStateChanged.
        /// </summary>
        public ControllerAttachmentState AttachmentState
        {
            get
            {
                lock (syncObj)
                {
                    RefreshAttachmentState();
                    return attachmentState;
                }
            }
        }

        public IComponentInfo ControllerComponentInfo { get; private set; }

        public string HardwareId => hardwareId;

        public bool IsHidden => false;

        public bool IsLocked
        {
            get
            {
                lock (syncObj)
                {
                    return lockCount > 0;
                }
            }
        }

        public IProtocolHandlerManager ProtocolHandlerManager { get; private set; }

        /// <summary>
        /// The monitor instance never changes; taking syncObj here only orders the read against
        /// other locked operations.
        /// </summary>
        public IOperationMonitor Status
        {
            get
            {
                lock (syncObj)
                {
                    return statusMonitor;
                }
            }
        }

        public IEvalSystemComparer SystemComparer { get; private set; }

        public IEvalSystemInfo SystemInfo { get; private set; }

        public bool CanIdentifyHardware => false;

        public bool IsFirmwareMatch { get; set; }

        public bool IsWaitingForIp { get; set; }

        /// <summary>
        /// Used by the parameterless Lock; RefreshSystemInfo and RefreshAttachmentState pass their
        /// own shorter timeouts.
        /// </summary>
        public int DefaultMilliTimeout { get; set; } = 1000;

        #endregion

        #region Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Identify()
        {
            lock (syncObj)
            {
                // The IIO board has no identify action, which matches CanIdentifyHardware being
                // false; every call throws.
                throw new InvalidOperationException("Cannot Flash an LED on an IIO Board");
            }
        }

        public void Lock(int milliTimeout)
        {
            lock (syncObj)
            {
                // Only the outermost Lock waits on the semaphore. Nested calls just increment the
                // count, even from another thread once the count is positive.
                if (lockCount == 0)
                {
                    if (!appLockObj.WaitOne(milliTimeout, false))
                    {
                        // The count is not incremented on timeout, so a failed Lock needs no
                        // matching Unlock.
                        throw Status.PostOperationException(
                            new TimeoutException("Timed out trying to lock!"), "Timed out trying to lock!");
                    }
                }
                lockCount++;
            }
        }

        public void Lock()
        {
            Lock(DefaultMilliTimeout);
        }

        public void RefreshSystemInfo()
        {
            lock (syncObj)
            {
                // Taken before the try, so a timeout throws without reaching the finally Unlock;
                // that is correct because nothing was acquired.
                Lock(500);
                Status.UpdateOperationState(ControllerOperationState.Busy, "Operation: Refresh System Info");

                try
                {
                    TraceLogger.WriteLine("Acquiring new Context for :" + Identifier);
                    Context?.Dispose();
                    Context = IIOContextScanner.CreateContext(Identifier);
                    // Any context name other than "network" (case-insensitive) counts as USB,
                    // which decides whether SSHClient works.
                    AttachmentCategory = Context.Name.EqualsIgnoreCase("network")
                                         ? ControllerAttachmentCategory.Network
                                         : ControllerAttachmentCategory.Usb;

                    IEvalSystemInfo newInfo;
                    if (TryBuildSystemInfo(out newInfo))
                    {
                        // Most of the state is updated and SystemInfoChanged raised only when the
                        // new info differs from the stored one by SystemComparer, or on the first
                        // refresh.
                        if (SystemInfo == null || !SystemComparer.IsMatch(SystemInfo, newInfo))
                        {
                            SystemInfo = newInfo;
                            ControllerComponentInfo = SystemInfo.Components.OfType<BoardLoader>().FirstOrDefault()?.Info;
                            // The "ace,guid" attribute becomes CustomIdentifier; when it is
                            // absent, customId is null and CustomIdentifier becomes null.
                            Context.Attributes.TryGetValue("ace,guid", out var customId);
                            CustomIdentifier = customId;
                            // Runs while this method still holds the lock, so
                            // RefreshAttachmentState's own Lock(100) only increments the count.
                            RefreshAttachmentState();
                            OnSystemInfoChanged(EventArgs.Empty);
                            Status.UpdateOperationState(ControllerOperationState.Successful, "Operation: Refresh System Info - Successful. New System Info found.");
                        }
                        else
                        {
                            Status.UpdateOperationState(ControllerOperationState.Successful, "Operation: Refresh System Info - Successful. System Info was the same!.");
                        }
                    }
                    else
                    {
                        Status.UpdateOperationState(ControllerOperationState.Failed, $"Failed to build system info for {Identifier}");
                        TraceLogger.WriteLine($"Failed to build system info for {Identifier}");
                        // The field is set directly before the event, but the event arguments read
                        // the AttachmentState property, which runs a fresh availability check.
                        attachmentState = ControllerAttachmentState.Detached;
                        new AttachmentEventArgs(AttachmentState, this).Raise(this, ref AttachmentStateChanged);
                    }
                }
                catch (Exception ex)
                {
                    // Every failure, including one from the detached branch, is recorded on the
                    // status monitor and rethrown; the finally still releases this method's lock.
                    throw Status.PostOperationException(ex, "Failed to refresh System Info!");
                }
                finally
                {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// A null context, for example after HandleControllerReleased, triggers a full
        /// RefreshSystemInfo before the device is checked.
        /// </summary>
        public bool CheckDeviceIsAvailable()
        {
            if (Context == null)
            {
                RefreshSystemInfo();
            }
            return Context.CheckIsActive();
        }

        /// <summary>
        /// Starts the LibIIO WCF process wrapper unless it runs already, and connects to the
        /// controller service whose endpoint its finder service names.
        /// </summary>
        public void CheckControllerService()
        {
            // Connects only once per instance; later calls reuse the first ControllerService.
            if (ControllerService != null)
            {
                return;
            }

            if (!ProcessWrapperHelper.TrySetUpProcessWrapper())
            {
                throw new InvalidOperationException("The LibIIO WCF process wrapper could not be started.");
            }

            var binding = new NetNamedPipeBinding();
            // The finder client is disposed as soon as it has given the controller service
            // endpoint; only the controller client is kept.
            using (var finder = new ControllerFinderWcfClient(binding, new EndpointAddress("net.pipe://localhost/IIOFinder")))
            {
                ControllerService = new ControllerWcfClient(binding, new EndpointAddress(finder.ControllerServiceInfomation().ServiceEndpoint));
            }
        }

        public bool TryGetInterface<T>(out T target) where T : class
        {
            target = default(T);
            // True whenever T is a type this class is assignable to. For example, ISSHProvider
            // returns this, while an unrelated class returns false with target null.
            if (typeof(T).IsAssignableFrom(typeof(IIOController)))
            {
                target = this as T;
                return true;
            }
            return false;
        }

        public void Unlock()
        {
            lock (syncObj)
            {
                // Calls beyond the matching Lock count do nothing, so an extra Unlock cannot
                // release the semaphore twice.
                if (!IsLocked)
                {
                    return;
                }

                lockCount--;

                if (lockCount == 0)
                {
                    // Released only when the outermost holder unlocks, pairing with the single
                    // WaitOne in Lock.
                    appLockObj.Release();
                }
            }
        }

        private bool CheckLinuxControllerStatus()
        {
            bool status = true;

            // USB attachments and failed connections both end here, with a logged message and
            // false.
            if (SSHClient == null)
            {
                status = false;
                TraceLogger.WriteLine(this.Identifier + ": SSHClient is unavailable.");
                return status;
            }

            string output = LinuxHelpers.WriteRead(SSHClient, EmbeddedPaths.ScriptsLocation + "/check_boot_status.sh");

            int errorCode;
            // Output that does not parse leaves errorCode at 0, so only the literal "Error" or a
            // nonzero number fails this step. For example, "3" fails and "OK" passes.
            int.TryParse(output, out errorCode);
            if (output.EqualsOrdinal("Error") || errorCode != 0)
            {
                TraceLogger.WriteLine($"{this.Identifier}: Boot status check failed. Error code: {errorCode}");
                status = false;
            }

            output = LinuxHelpers.WriteRead(SSHClient, "cat " + EmbeddedPaths.RootLocation + "/boot_log");
            // Any non-blank content in boot_log counts as a boot error.
            if (!string.IsNullOrWhiteSpace(output))
            {
                TraceLogger.WriteLine(this.Identifier + ": Boot Error: " + output);
                status = false;
            }

            output = LinuxHelpers.WriteRead(SSHClient, "uname -a");
            if (!output.StartsWithOrdinal(ExpectedLinuxVersion))
            {
                TraceLogger.WriteLine(this.Identifier + ": Unexpected Linux version found: " + output + "\nExpected: " + ExpectedLinuxVersion);
            }

            return status;
        }

        private string GetSDPK1HardwareID()
        {
            string uniqueID = string.Empty;

            string uri = Identifier;
            // For a URI such as "serial:COM5,115200", the first substring gives "COM5,115200" and
            // the next gives "COM5". The part after the port must contain a comma, otherwise
            // Substring gets a negative length and throws.
            string portPart = uri.Substring(uri.IndexOf(":COM") + 1);
            string port = portPart.Substring(0, portPart.IndexOf(','));

            ComPort = port;

            // FirstOrDefault is used only for its short-circuit: the lambda stores each lookup in
            // uniqueID and stops at the first non-empty one. The returned pair is discarded.
            SDPK1VidPidIsVirtual.FirstOrDefault(vidpid => !string.IsNullOrEmpty(uniqueID = usbUtility.GetUSBUniqueIDFromCom(vidpid.Key, port, vidpid.Value)));

            // No pair matched, so the URI serves as the hardware ID, as it does for boards without
            // hw_session_id.
            if (string.IsNullOrEmpty(uniqueID))
            {
                TraceLogger.WriteLine("Could not get unique hardware ID from the SDP-K1. Using URI.");
                uniqueID = Identifier;
            }

            return uniqueID;
        }

        private void RefreshAttachmentState()
        {
            lock (syncObj)
            {
                // Saved before the check, so the event in finally fires only when the state
                // actually changed.
                ControllerAttachmentState oldState = attachmentState;
                // Short timeout because callers such as the AttachmentState getter may poll often;
                // a timeout throws before the try, so no event is raised and no Unlock runs.
                Lock(100);

                Status.UpdateOperationState(ControllerOperationState.Busy, "Operation: Refresh Attachment state");
                try
                {
                    if (CheckDeviceIsAvailable())
                    {
                        attachmentState = ControllerAttachmentState.Attached;

                        Status.UpdateOperationState(ControllerOperationState.Successful, "Operation: Refresh Attachment state - Success!");
                    }
                    else
                    {
                        attachmentState = ControllerAttachmentState.Detached;
                        TraceLogger.WriteLine("Device is unavailable: " + Identifier + ". Could not read attribute");
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and mapped to Detached instead of being rethrown, so
                    // reading AttachmentState does not throw for an unreachable device.
                    TraceLogger.WriteLine(string.Format("{0}", Status.PostOperationException(ex, "Failed to refresh attachment state!")));
                    attachmentState = ControllerAttachmentState.Detached;
                }
                finally
                {
                    //The timing of this event is important, do not move Unlock() before
                    if (oldState != attachmentState)
                    {
                        new AttachmentEventArgs(AttachmentState, this).Raise(this, ref AttachmentStateChanged);
                    }

                    // Reported as successful even when the device was found detached; the detached
                    // case shows up in attachmentState, not in the status monitor.
                    Status.UpdateOperationState(ControllerOperationState.Successful, "Refreshed AttachmentState");
                    Unlock();
                }
            }
        }

        private bool TryBuildSystemInfo(out IEvalSystemInfo systemInfo)
        {
            systemInfo = null;
            try
            {
                // Starts from the generic board so that a missing or unknown hw_carrier still
                // produces system info.
                string ctrlBrd = SupportedControllers["Generic"];
                List<string> eeprom = new List<string>();
                if (Context != null)
                {
                    if (Context.Attributes.TryGetValue("hw_carrier", out var carrierHardware) &&
                        SupportedControllers.TryGetValue(carrierHardware, out var boardID))
                    {
                        ctrlBrd = boardID;
                    }
                    else TraceLogger.WriteLine("Could not find controller board from hw_carrier attribute. Using Generic IIO Controller Board");

                    if (Context.Attributes.TryGetValue("hw_mezzanine", out var eepromID))
                    {
                        eeprom.Add(eepromID);
                    }
                    else
                    {
                        TraceLogger.WriteLine("Could not read IIO context attribute \"hw_mezzanine\". EEPROM ID is not available.");
                        // Without hw_mezzanine, the device names in the context stand in for
                        // EEPROM IDs, so the builder can still match boards by their devices.
                        eeprom = Context.Devices.Select(device => device.Name).ToList();

                        if (!eeprom.AnyOrDefault())
                        {
                            TraceLogger.WriteLine($"Context does not contain any devices.");
                        }
                    }
                }

                // Called even with a null context, in which case it gets the generic board and an
                // empty ID list.
                if (!IIOSystemInfoBuilder.TryBuildSystemInfo(eeprom, ctrlBrd, Identifier, out systemInfo))
                {
                    TraceLogger.WriteLine("Failed to build system information for " + ctrlBrd);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the builder, is logged and reported as false,
                // and RefreshSystemInfo then marks the controller detached.
                TraceLogger.WriteLine("Could not get controller information " + ex.Message);
                return false;
            }
        }

        private void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Guards against a second Dispose disposing the semaphore and context again.
                    if (!disposed)
                    {

                        Context?.Dispose();
                        Context = null;
                        appLockObj.Dispose();
                        sshClient?.Disconnect();
                        sshClient?.Dispose();
                        sshClient = null;
                        // Clearing the events drops subscriber references, so a disposed
                        // controller keeps no listeners alive.
                        AttachmentStateChanged = null;
                        SystemInfoChanged = null;
                        controllerManager.ControllerReleased -= HandleControllerReleased;
                    }
                }
            }
            finally
            {
                // Set in finally, so the object counts as disposed even when cleanup threw partway
                // through.
                disposed = true;
            }
        }

        private void HandleControllerReleased(object sender, AcquirementEventArgs e)
        {
            // Releases for other hardware IDs are ignored; the ID compared is the one chosen in
            // the constructor.
            if (e.HardwareId.EqualsOrdinal(hardwareId))
            {
                lock (syncObj)
                {
                    // The setter disposes the current context.
                    Context = null;
                }
            }
        }

        /// <summary>
        /// Used only after a refresh that found changed system info.
        /// </summary>
        private void OnSystemInfoChanged(EventArgs e)
        {
            e.Raise(this, ref SystemInfoChanged);
        }

        #endregion
    }
}

/*
 * Discovers IIO controllers and keeps AttachedControllers in step with what can be reached: IIO
 * context scans, configured Ethernet servers, configured serial ports and COM ports listed in the
 * registry. DoRefresh runs when settings change or a matching USB device comes or goes. It
 * collects candidate URIs from the four sources in parallel, drops failed detached controllers,
 * and builds controllers for URIs not seen before. It then merges them by hardware id, so each
 * device appears once, with a USB connection preferred. Network controllers that carry a hardware
 * session id are then polled in the background until a matching IP context appears. List changes
 * happen under SyncObj, and Dispose takes the same lock to tear everything down.
 */
namespace Hardware.IIOSupport
{
    using DortaTor.Csa;
    using DortaTor.Csa.Dialogs;
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware;
    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Hardware.Settings;
    using DortaTor.Csa.Logging;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;
    using IIOSupport.Transactions;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Hardware.IIOSupport.InfoClasses;
    using Microsoft.Win32;

    public class IIOControllerFinder : ControllerFinderBase, IDisposable
    {
        /// <summary>
        /// Device interface GUIDs that CheckIsRegistered registers with the USB notifier, so that
        /// attach and detach events reach HandleDeviceStateChanged.
        /// </summary>
        private static readonly List<Guid> DeviceGuid = new List<Guid>
        {
            new Guid("{a5dcbf10-6530-11d2-901f-00c04fb951ed}"), // Windows USB Devices, BlackfinEZ-Extender
            new Guid("{004f0043-004d-0035-0000-0000ae1b439d}") // IIO Devices interface GUID for Libiio Device USB
        };

        /// <summary>
        /// Substrings matched against the instance path of each USB notification; events for other
        /// devices are ignored.
        /// </summary>
        private static readonly List<string> DeviceVidPid = new List<string>
        {
            "VID_0456&PID_B66C", // Windows USB Devices
            "VID_0456&PID_B671", // BlackfinEZ-Extender
            "VID_0456&PID_B678" // Libiio Device USB
        };

        /// <summary>
        /// VID/PID keys searched in the registry by FindTinyiiodComPorts; the first entry also
        /// appears in DeviceVidPid.
        /// </summary>
        private static readonly List<string> TinyiiodVidPid = new List<string>
        {
            "VID_0456&PID_B66C", // Windows USB Devices
            "VID_0D28&PID_0204", // MEMs Sensors USB Composite Device-Microbit
        };

        private readonly ITransactionBroker transactionBroker;
        private readonly IEvalComponentRepository repository;
        private readonly ControllerManager controllerManager;
        /// <summary>
        /// Cleared by the constructor in a 32-bit process, after which DoRefresh returns at once.
        /// </summary>
        private readonly bool isSupported = true;
        private readonly CancellationTokenSource ipSearchCancellationToken = new CancellationTokenSource();
        private bool disposed;
        private CancellationTokenSource ipSearchDelayCancellationToken = new CancellationTokenSource();
        /// <summary>
        /// Volatile because DoRefresh reads and sets it on the caller's thread, while the
        /// background task clears it.
        /// </summary>
        private volatile bool isRefreshing;
        private EthernetServerConfiguration ethernetConfigurationProvider;
        private SerialPortConfiguration serialConfigurationProvider;
        private IUsbAttachmentNotifier usbNotifier;
        private bool isRegistered;
        /// <summary>
        /// Its token is passed to the background IP search, and Dispose cancels it.
        /// </summary>
        private CancellationTokenSource ipSearchCancellation = new CancellationTokenSource();
        private IMessageBoxService messageBoxService;

        /// <summary>
        /// Changed only inside the refresh task and Dispose, both of which hold SyncObj.
        /// </summary>
        public List<IIOController> AttachedControllers { get; private set; } = new List<IIOController>();

        public IIOControllerFinder(IEvalComponentRepository repository, EthernetServerConfiguration ethernetConfiguration, SerialPortConfiguration serialPortconfiguration, ITransactionBroker transactionBroker)
            : base(repository, transactionBroker)
        {
            ethernetConfiguration.AssertNotNull(nameof(ethernetConfiguration));
            serialPortconfiguration.AssertNotNull(nameof(serialPortconfiguration));

            // Sets a static repository on the builder, so every instance shares the one set most
            // recently.
            IIOSystemInfoBuilder.SetComponentRepo(this.BoardRepository);
            this.transactionBroker = transactionBroker;
            this.repository = repository;

            this.ethernetConfigurationProvider = ethernetConfiguration;
            // Any change to Ethernet or serial settings triggers DoRefresh, so newly configured
            // servers or ports are picked up.
            this.ethernetConfigurationProvider.Settings.SettingsUpdated += this.ConfigurationProviderSettingsUpdated;

            this.serialConfigurationProvider = serialPortconfiguration;
            this.serialConfigurationProvider.Settings.SettingsUpdated += this.ConfigurationProviderSettingsUpdated;

            // In a 32-bit process a validation error is posted and the finder is marked
            // unsupported; discovery is then skipped for the finder's lifetime.
            if (!Environment.Is64BitProcess)
            {
                ValidationMessageService.OpenProvider(this.GetType().ToString())
                    .AddMessage(
                        this,
                        string.Empty,
                        ValidationMessageType.Error,
                        ValidationMessageCode.IIONotSupported,
                        "IIO is not supported in ACE x86. Please use ACE x64");

                this.isSupported = false;
            }
        }

        public IIOControllerFinder(
            IEvalComponentRepository repository,
            EthernetServerConfiguration ethernetConfiguration,
            SerialPortConfiguration serialPortconfiguration,
            ITransactionBroker transactionBroker,
            IUsbAttachmentNotifier usbNotifier) : this(repository, ethernetConfiguration, serialPortconfiguration, transactionBroker)
        {
            // CheckIsRegistered calls Register on this notifier during the first refresh.
            this.usbNotifier = usbNotifier;
        }

        public IIOControllerFinder(
            IEvalComponentRepository repository,
            EthernetServerConfiguration ethernetConfiguration,
            SerialPortConfiguration serialPortconfiguration,
            ITransactionBroker transactionBroker,
            IUsbAttachmentNotifier usbNotifier,
            IMessageBoxService messageBoxService) : this(repository, ethernetConfiguration, serialPortconfiguration, transactionBroker, usbNotifier)
        {
            this.messageBoxService = messageBoxService;
        }

        public IIOControllerFinder(
            IEvalComponentRepository repository,
            EthernetServerConfiguration ethernetConfiguration,
            SerialPortConfiguration serialPortconfiguration,
            ITransactionBroker transactionBroker,
            IUsbAttachmentNotifier usbNotifier,
            IMessageBoxService messageBoxService,
            ControllerManager manager) : this(repository, ethernetConfiguration, serialPortconfiguration, transactionBroker, usbNotifier, messageBoxService)
        {
            this.controllerManager = manager;
        }

        /// <summary>
        /// This method disposes of the managed resources held by this class instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void DoRefresh()
        {
            // A call made while a refresh is still running is dropped rather than queued.
            if (this.isRefreshing || !this.isSupported)
            {
                return;
            }

            this.isRefreshing = true;
            // Registers for USB notifications on the first refresh only, before the background
            // work starts.
            this.CheckIsRegistered();

            Task.Run(() =>
            {
                // Holding SyncObj for the whole pass makes Dispose wait until the pass ends. After
                // Dispose the disposed check returns early, and the finally block still clears
                // isRefreshing.
                lock (this.SyncObj)
                {
                    TraceLogger.WriteLine("Starting IIO Controller search");
                    try
                    {
                        if (this.disposed)
                        {
                            return;
                        }

                        // GetControllersUri takes SyncObj again; this is allowed because the lock
                        // is re-entrant on the same thread.
                        var uris = this.GetControllersUri();

                        // Find detached controllers
                        this.AttachedControllers.Where(c => c.Status.OperationState != ControllerOperationState.Ok && c.AttachmentState == ControllerAttachmentState.Detached).ToList().ForEach(c =>
                        {
                            this.AttachedControllers.Remove(c);
                            this.Detach(c);
                            c.Dispose();
                        });

                        #region #2166 Refresh Controllers with UV Components in their system info
                        
                        // This workaround help create a valid IIO Contexts on IIO context construction.
                        this.RefreshControllersWithUnknownComponents();
                        #endregion

                        // A URI counts as new when no attached controller has an identifier that
                        // matches it ordinally.
                        var newUris = uris.Where(uri => !this.AttachedControllers.Any(c => c.Identifier.EqualsOrdinal(uri)));
                        var newControllers = new List<IIOController>();

                        // Controllers are built concurrently, so newControllers is locked. A URI
                        // whose construction throws is logged and skipped.
                        Parallel.ForEach(newUris, uri =>
                        {
                            try
                            {
                                var iioController = new IIOController(this.transactionBroker, uri, this.controllerManager);
                                lock (newControllers)
                                {
                                    newControllers.Add(iioController);
                                }

                                // The context opened while the controller was built is released
                                // straight away; only the controller's other data is kept.
                                iioController.Context.Dispose();
                                iioController.Context = null;
                            }
                            catch (Exception e)
                            {
                                TraceLogger.WriteLine($"Failed to create IIO Controller: {uri}. {e.Message}");
                            }
                        });

                        // FilterControllers disposes the duplicates it rejects and returns only
                        // controllers not yet attached.
                        var toAttach = this.FilterControllers(newControllers);
                        this.AttachedControllers.AddRange(toAttach);
                        toAttach.ForEach(c => this.Attach(c));
                        // Newly attached network controllers with a hardware session id may be
                        // reachable at another IP URI later. Polling 14 times at 500 ms gives them
                        // at least 7 s of waiting.
                        var wifi = toAttach.Where(c => c.AttachmentCategory is ControllerAttachmentCategory.Network && c.HasHwSessionId);
                        if (wifi.Any())
                        {
                            // The returned task is not awaited, so the refresh finishes while the
                            // IP search goes on in the background.
                            this.CheckForIPContextAfterDelayAsync(wifi, 500, 14, this.ipSearchCancellation.Token);
                        }
                    }
                    finally
                    {
                        this.isRefreshing = false;
                    }
                }
            });
        }

        /// <summary>
        /// Failures are logged per controller, so one bad controller does not stop the others from
        /// refreshing.
        /// </summary>
        private void RefreshControllersWithUnknownComponents()
        {
            this.AttachedControllers.Where(c => c.SystemInfo.Components.Any(u => u is IEvalUnknownComponent)).ForEach(controller =>
            {
                try
                {
                    controller.RefreshSystemInfo();
                }
                catch (Exception e)
                {
                    TraceLogger.WriteLine($"Failed to refresh info for controller:{controller.Identifier}. Exception: {e}");
                }
            });
        }

        private async Task CheckForIPContextAfterDelayAsync(IEnumerable<IIOController> controllers, int delayMs, int iterations, CancellationToken token)
        {
            try
            {
                await Task.Run(async () =>
                {
                    try
                    {
                        // A working copy: controllers whose context has been found are removed
                        // from it, while the original sequence is still used to set and clear
                        // IsWaitingForIp.
                        var controllersList = controllers.ToList();

                        for (int i = 0; i < iterations; i++)
                        {
                            // Cancellation is checked at the top of each pass and also inside
                            // Task.Delay. Either way the inner catch logs it, and the finally
                            // block clears the waiting flags.
                            if (token.IsCancellationRequested)
                            {
                                throw new OperationCanceledException("IP context search cancelled!");
                            }

                            controllers.ForEach(c => c.IsWaitingForIp = true);
                            await Task.Delay(delayMs, token);

                            var contexts = IIOContextScanner.SearchForContexts(false, true, false);

                            System.Collections.Generic.IEnumerable<IIOContext> contextsObject;
                            try
                            {
                                // Temporary contexts are opened only to read their attributes, and
                                // all of them are disposed after matching.
                                contextsObject = contexts.Select(u => IIOContextScanner.CreateContext(u)).ToList();
                            }
                            catch (Exception ex)
                            {
                                TraceLogger.WriteLine("Background IP search failed when creating temporary contexts");
                                throw ex;
                            }

                            var toRemove = new List<IIOController>();
                            foreach (var controller in controllersList)
                            {
                                // A context matches when its hw_session_id attribute equals the
                                // controller's HardwareId (ordinal comparison). For example, a
                                // controller with HardwareId "H1" takes the URI of the scanned
                                // context whose hw_session_id is "H1".
                                var x = contextsObject.FirstOrDefault(c => c.Attributes.TryGetValue("hw_session_id", out var id) && id.EqualsOrdinal(controller.HardwareId));

                                if (x != null)
                                {
                                    TraceLogger.WriteLine("Found new URI! Replacing " + controller.Identifier + " with " + x.Uri);
                                    // The controller moves to the discovered URI and is refreshed
                                    // against it; it then leaves the working list, so later passes
                                    // do not look for it again.
                                    controller.Identifier = x.Uri;
                                    toRemove.Add(controller);
                                    controller.RefreshSystemInfo();
                                    controller.IsWaitingForIp = false;
                                }
                            }

                            contextsObject.ForEach(c => c.Dispose());

                            toRemove.ForEach(c => controllersList.Remove(c));

                            // The search ends early once every controller has been matched;
                            // otherwise it stops after the given number of iterations.
                            if (!controllersList.Any())
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        TraceLogger.WriteLine($"Background IP search failed: {e}");
                    }
                    finally
                    {
                        controllers.ForEach(c => c.IsWaitingForIp = false);
                    }
                }, token);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void Attach(IIOController controller)
        {
            base.Attach(controller);
            // Context is usually null here, because DoRefresh releases it after construction; the
            // null-conditional then writes an empty string.
            DeveloperLog.Write($"\n-----Attaching IIOController-----\nURI: {controller.Identifier}, HardwareID: {controller.HardwareId}\n" + controller.Context?.Xml + "\n");
        }

        private void Detach(IIOController controller)
        {
            base.Detach(controller);

            DeveloperLog.Write($"-----Detaching IIOController-----\nURI: {controller.Identifier}, HardwareID: {controller.HardwareId}\n");
        }
        
        /// <summary>
        /// Merges new controllers with attached ones so that each hardware id is represented by one
        /// controller.
        /// </summary>
        private IEnumerable<IIOController> FilterControllers(IEnumerable<IIOController> controllers)
        {
            // Union lists new controllers before attached ones. Each HardwareId group keeps its
            // first USB controller, or else its first member; without a USB entry, a new
            // controller therefore wins over an attached one.
            var filtered = controllers
                .Union(this.AttachedControllers)
                .GroupBy(c => c.HardwareId)
                .Select(g => g.FirstOrDefault(c => c.AttachmentCategory is ControllerAttachmentCategory.Usb) ?? g.FirstOrDefault());

            var toAttach = filtered.ToList();

            filtered.ForEach(c =>
            {
                // When the chosen controller's device is already attached under another
                // identifier, the attached controller takes the new identifier and reloads its
                // system info, and the chosen duplicate is dropped. For example, a device attached
                // as "ip:…" that now also appears on USB keeps its attached object, which switches
                // to the USB URI.
                var attched = this.AttachedControllers.FirstOrDefault(x => x.HardwareId == c.HardwareId);
                if (attched != null)
                {
                    if (attched.Identifier != c.Identifier)
                    {
                        attched.Identifier = c.Identifier;
                        attched.RefreshSystemInfo();
                        toAttach.Remove(c);
                    }
                }
            });

            // New controllers that lost out are disposed here. Except then removes picks that are
            // already attached, so only new controllers are returned.
            controllers.Except(toAttach).ForEach(c => c.Dispose());
            return toAttach.Except(this.AttachedControllers).ToList();
        }

        private IEnumerable<string> GetControllersUri()
        {
            lock (this.SyncObj)
            {
                IEnumerable<string> iioUris = null;
                IEnumerable<string> ethernetSettingsUris = null;
                IEnumerable<string> serialPortSettingsUris = null;
                IEnumerable<string> tinyIIOdUris = null;

                // The four sources are queried concurrently, and this waits for all of them. Union
                // removes duplicate URIs, including ports that appear under more than one VID/PID.
                Task.WaitAll(
                    Task.Run(() => iioUris = this.GetIIOUris()),
                    Task.Run(() => ethernetSettingsUris = this.GetControllerInformationFromEthernetSettings()),
                    Task.Run(() => serialPortSettingsUris = this.GetControllerInformationFromSerialPortSettings()),
                    Task.Run(() => tinyIIOdUris = this.FindTinyiiodComPorts()));

                return iioUris.Union(ethernetSettingsUris).Union(serialPortSettingsUris).Union(tinyIIOdUris);
            }
        }

        private IEnumerable<string> GetIIOUris()
        {
            // Runs silently; any failure is logged and gives no URIs, so the other sources still
            // count.
            var transaction = new FindContextUrisTransaction();
            transaction.IsSilent = true;
            TransactionManager.ExecuteTransaction(transaction);

            if (transaction.HasException)
            {
                TraceLogger.WriteLine($"Search for IIO URIs failed: {transaction.ErrorCause}");
                return Enumerable.Empty<string>();
            }

            return transaction.Result;
        }

        private IEnumerable<string> GetControllerInformationFromEthernetSettings()
        {
            // Disabled, null or unset Ethernet settings contribute nothing.
            if (this.ethernetConfigurationProvider?.Enabled != true)
            {
                return Enumerable.Empty<string>();
            }

            return this.ethernetConfigurationProvider
                .GetExplicitServers(ControllerProtocolNames.IIO)
                .Select(ctrl => "ip:" + ctrl.Host);
        }

        private IEnumerable<string> GetControllerInformationFromSerialPortSettings()
        {
            // Each configured IIO port becomes "serial:PORT,BAUD", for example
            // "serial:COM5,115200"; a null port list gives no URIs.
            return this.serialConfigurationProvider.GetExplicitPorts(ControllerProtocolNames.IIO)?.Select(ctrl => $"serial:{ctrl.PortName},{ctrl.BaudRate}") ?? Enumerable.Empty<string>();
        }

        private void ConfigurationProviderSettingsUpdated(object sender, EventArgs e)
        {
            this.DoRefresh();
        }

        private void HandleDeviceStateChanged(string instancePath, ControllerAttachmentState state)
        {
            // If "instancePath" contains any of the items in DeviceVidPid, waits 2 seconds on attachment and scans
            if (DeviceVidPid.Any(instancePath.Contains))
            {
                if (state == ControllerAttachmentState.Attached)
                {
                    // Waits two seconds after an attach and none after a removal; the sleep blocks
                    // whichever thread raised the notification.
                    Thread.Sleep(2000);
                }

                this.DoRefresh();
            }
        }

        private bool CheckIsRegistered()
        {
            if (!this.isRegistered)
            {
                // The flag is set before registering, so this runs once per instance; the method
                // always returns true.
                this.isRegistered = true;
                DeviceGuid.ForEach(d => this.usbNotifier.Register(d, this.HandleDeviceStateChanged));
            }

            return this.isRegistered;
        }

        /// <summary>
        /// Searches registry for com ports with a given VID / PID
        /// </summary>
        /// <param name="searchVidPid">The VID/PID to search for</param>
        /// <param name="comports">a list of comports</param>
        /// <returns>a list of comports</returns>
        private bool GetComPortsinRegistryfromVIDPID(string searchVidPid, out Dictionary<string, string> comports)
        {
            comports = new Dictionary<string, string>();
            bool found = false;
            // Each USB device instance listed under this key is checked for a Device Parameters
            // subkey; its PortName value gives the COM port.
            const string keyName = @"SYSTEM\CurrentControlSet\Enum\USB";
            using (var key = Registry.LocalMachine)
            {
                try
                {
                    using var usb = key.OpenSubKey(keyName, false);
                    var deviceKeys = usb?.GetSubKeyNames().Where(d => d.Contains(searchVidPid));
                    foreach (var deviceKey in deviceKeys)
                    {
                        using var usbsub = usb?.OpenSubKey(deviceKey, false);
                        var deviceSerialKeys = usbsub?.GetSubKeyNames();
                        foreach (var deviceSerialKey in deviceSerialKeys ?? Enumerable.Empty<string>())
                        {
                            using var usbdevice = usbsub.OpenSubKey(deviceSerialKey, false);
                            using var paramKey = usbdevice?.OpenSubKey("Device Parameters", false);
                            var portname = paramKey?.GetValue("PortName").SafeCast<string>();
                            if (!string.IsNullOrWhiteSpace(portname))
                            {
                                // The map goes from port name to the VID/PID that found it. found
                                // becomes true once any port is read.
                                comports.Add(portname, searchVidPid);
                                found = true;
                            }
                        }
                    }

                    return found;
                }
                catch (System.Security.SecurityException excep)
                {   //just in case
                    TraceLogger.WriteLine("Could not read Comm registry keys: \n\t{0}", excep);
                    return false;
                }
            }
        }

        /// <summary>
        /// Finds all the com ports in Registry with TinyIIOD USB VID_PID specified (note: does not check if com port is actually open)
        /// </summary>
        /// <returns>A list of tinyiiod URI strings</returns>
        private List<string> FindTinyiiodComPorts()
        {
            var available = new List<string>();
            foreach (string vidPid in TinyiiodVidPid)
            {
                if (this.GetComPortsinRegistryfromVIDPID(vidPid, out Dictionary<string, string> comports))
                {
                    // Registry entries can outlive the device, so only ports that the system
                    // currently lists are kept. For example, registry COM3 and COM7 with only COM3
                    // present gives COM3.
                    available.AddRange(comports.Keys.Intersect(SerialPort.GetPortNames()));
                }
            }

            if (!available.Any())
            {
                TraceLogger.WriteLine("No tinyiiod compatible devices found");
            }

            // Every tinyiiod port is addressed at a fixed baud rate of 230400.
            return available.Select(port => "serial:" + port + ",230400").ToList();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Available ports and device error messages are not assessable so just trace out to log")]
        private void Dispose(bool disposing)
        {
            // Taking SyncObj waits for any refresh in progress, so the controller list is not torn
            // down while a refresh is using it.
            lock (this.SyncObj)
            {
                try
                {
                    if (disposing && !this.disposed)
                    {
                        this.ethernetConfigurationProvider.Settings.SettingsUpdated -= this.ConfigurationProviderSettingsUpdated;
                        this.ethernetConfigurationProvider = null;

                        this.serialConfigurationProvider.Settings.SettingsUpdated -= this.ConfigurationProviderSettingsUpdated;
                        this.serialConfigurationProvider = null;

                        // Stops any background IP search that is still polling.
                        this.ipSearchCancellation.Cancel();

                        if (this.isRegistered && this.usbNotifier != null)
                        {
                            DeviceGuid.ForEach(d => this.usbNotifier.Deregister(d, this.HandleDeviceStateChanged));
                        }
                        
                        this.AttachedControllers.ForEach(c => c.Dispose());
                        this.AttachedControllers.Clear();
                    }
                }
                finally
                {
                    // Set in finally, so a later refresh or Dispose does nothing even if the
                    // teardown threw.
                    this.disposed = true;
                }
            }
        }
    }
}

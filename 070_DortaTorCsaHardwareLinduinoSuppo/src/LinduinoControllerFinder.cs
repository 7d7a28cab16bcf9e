/*
 * Keeps the set of attached controllers in step with the serial devices present. It builds a map
 * of hardware IDs to COM port names from two registry trees, adds explicitly configured ports,
 * checks the result against the ports the system reports, then attaches new controllers and
 * detaches stale ones. DoRefresh runs under SyncObj and, on first use, registers for USB
 * attachment notifications. Those notifications and settings updates detach any matching
 * controller and arm a one-shot timer that calls Refresh about 100 ms later. Dispose stops the
 * timer, detaches everything and unhooks both event sources, after which refreshes and handlers
 * return at once.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using ControllerAttachmentState = DortaTor.Csa.Hardware.Enumerations.ControllerAttachmentState;

namespace DortaTor.Csa.Hardware.LinduinoSupport
{
    /// <summary>
    /// Finds connected Linduino controllers
    /// </summary>
    public class LinduinoControllerFinder : ControllerFinderBase, IDisposable
    {
        #region Constants

        /// <summary>
        /// Device-interface GUIDs passed to the USB notifier; the same array is registered in
        /// CheckIsRegistered and deregistered in Dispose, so the two stay matched.
        /// </summary>
        private static readonly Guid[] DriverGuids = new Guid[]
        {
            new Guid("{4d36e978-e325-11ce-bfc1-08002be10318}"),
            new Guid("{a5dcbf10-6530-11d2-901f-00c04fb951ed}")
        };

        private static readonly string LinduinoRegKeyRoot = @"SYSTEM\CurrentControlSet\Enum\FTDIBUS";
        private static readonly string ArduinoOneRegKeyRoot = @"SYSTEM\CurrentControlSet\Enum\USB\VID_2A03&PID_0043";

        /// <summary>
        /// Tested against subkey names under the FTDIBUS root; the unescaped '.' accepts any one
        /// separator character between the two parts, such as '+' or '&amp;'.
        /// </summary>
        private static readonly Regex LinduinoVidPid = new Regex("^VID_0403.PID_6001", RegexOptions.IgnoreCase);
        /// <summary>
        /// Group 1 takes everything from "VID_" up to the first '#', group 2 the hex run after one
        /// optional separator. Example: "x#VID_2A03&amp;PID_0043#55A1#y" gives
        /// "VID_2A03&amp;PID_0043" and "55A1", joined later as "VID_2A03&amp;PID_0043&amp;55A1".
        /// </summary>
        private static readonly Regex ArduinoHwID = new Regex(@"(VID_[^#]*)[#+&]?([0-9a-fA-F]*)", RegexOptions.IgnoreCase);

        #endregion

        #region Member Variables

        private readonly SerialPortConfiguration settings;
        private readonly IEnumerable<string> supportedProtocols;
        /// <summary>
        /// Controllers this finder created; each one added here is also attached, and each one
        /// removed is also detached, so it mirrors the base class list.
        /// </summary>
        private readonly List<LinduinoController> realControllers = new List<LinduinoController>();

        /// <summary>
        /// One-shot timer created disarmed; handlers arm it with Change(100, Infinite), and each
        /// call restarts the countdown, so a burst of events leads to a single refresh.
        /// </summary>
        private Timer asyncRefresher;
        private bool disposed = false;
        private bool isRegistered = false;
        private IUsbAttachmentNotifier usbNotifier;

        #endregion

        #region Constructor

        /// <summary>
        /// New instance
        /// </summary>
        public LinduinoControllerFinder(IEvalComponentRepository repo,
            ITransactionBroker handlerBroker,
            IUsbAttachmentNotifier usbNotifier,
            ConfigurationSettingsManager settingsManager) : base(repo, handlerBroker)
        {
            LinduinoSystemInfoBuilder.SetComponentRepo(BoardRepository);

            this.usbNotifier = usbNotifier;
            // FirstOrDefault gives null when no SerialPortConfiguration provider exists, and the
            // next lines dereference it, so such a provider is a precondition.
            this.settings = settingsManager.Providers.OfType<SerialPortConfiguration>().FirstOrDefault();

            // Only protocols whose names start with "DC590" are kept. The array is a snapshot, so
            // protocols added by later settings updates are not picked up.
            this.supportedProtocols = this.settings.Protocols.Where(p => p.StartsWithOrdinal("DC590", true)).ToArray();

            this.settings.Settings.SettingsUpdated += HandleSettingsChanged;

            // Runs on a thread-pool thread; exceptions are logged rather than let escape, because
            // an unhandled exception in a timer callback ends the process.
            TimerCallback callback = (o) =>
            {
                try
                {
                    if (!disposed)
                    {
                        Refresh();
                    }
                }
                catch (Exception ex)
                {
                    TraceLogger.WriteLine("Failed to async refresh Linduinos/Arduinos.\n\t{0}", ex);
                }
            };

            // Infinite due time and period mean it never fires until a handler arms it.
            asyncRefresher = new Timer(callback, new object(), Timeout.Infinite, Timeout.Infinite);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refresh the connected Linduinos
        /// </summary>
        protected override void DoRefresh()
        {
            List<SerialPort> explicitPorts;
            List<string> comPorts;
            LinduinoController conn;

            // All changes to realControllers and to attachment happen under SyncObj, the same lock
            // taken by the handlers and Dispose.
            lock (SyncObj)
            {
                if (disposed)
                {
                    return;
                }

                try
                {
                    // Registration for USB notifications is deferred to the first refresh. Any
                    // failure is rethrown as a hardware exception carrying Linduino args.
                    CheckIsRegistered();
                }
                catch (Exception ex)
                {
                    throw new Exception<HardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(),
                        "Timed out waiting for device lock", ex);
                }

                // Explicit ports configured for every supported protocol, flattened into one list.
                explicitPorts = supportedProtocols.SelectMany(p => settings.GetExplicitPorts(p)).ToList();

                // Keys are hardware IDs and values are COM port names.
                var regPorts = ComPortNames();
                comPorts = SerialPort.GetPortNames().ToList();

                // An explicit port not already known from the registry, either as a key or as a
                // port name, is added with its name as both key and value. Example: explicit
                // "COM7" absent from the registry adds "COM7"→"COM7". The check at the removal
                // test relies on key equal to value.
                explicitPorts.Select(p => p.PortName)
                    .Where(p => !regPorts.ContainsKey(p) && !regPorts.Values.Any(v => v.EqualsOrdinal(p, true)))
                    .ForEach(p => regPorts.Add(p, p));

                foreach (var port in regPorts)
                {
                    // No controller is known for this hardware ID, so any controller already on
                    // the same port name belongs to other hardware and is dropped.
                    if (!TryLookupController(port.Key, out conn))
                    {
                        conn = realControllers.FirstOrDefault(c => c.Port.PortName.EqualsOrdinal(port.Value, true));

                        if (conn != null)
                        {
                            realControllers.Remove(conn);
                            Detach(conn);
                            conn = null;
                        }
                    }
                    else if (!conn.Port.PortName.EqualsOrdinal(port.Value, true))
                    {
                        // A controller known for this hardware ID but on a different COM port is
                        // dropped, so it can be recreated on the new port below.
                        realControllers.Remove(conn);
                        Detach(conn);
                        conn = null;
                    }

                    // The test reads (!(explicit-only) && !present) || !enabled. Example: a
                    // registry entry for COM5 whose device is unplugged is missing from
                    // GetPortNames, so its controller is detached. An explicit "COM7"→"COM7" entry
                    // survives even when absent, as long as some supported protocol has it
                    // enabled.
                    if (!(port.Value.EqualsOrdinal(port.Key, true) && explicitPorts.Any(p => port.Value.EqualsOrdinal(p.PortName, true)))
                        && !comPorts.Any(b => port.Value.EqualsOrdinal(b, true)) || !supportedProtocols.Any(p => settings.IsPortEnabled(port.Value, p)))
                    {
                        if (conn != null)
                        {
                            realControllers.Remove(conn);
                            Detach(conn);
                        }
                    }
                    else if (conn == null)
                    {
                        try
                        {
                            // An explicit port's configured SerialPort is reused. Otherwise a new
                            // port is opened at the default baud rate with 8 data bits, no parity
                            // and one stop bit.
                            var port1 = explicitPorts.FirstOrDefault(p => p.PortName.EqualsOrdinal(port.Value, true)) ??
                                new SerialPort(port.Value, this.settings.DefaultBaudrate, Parity.None, 8, StopBits.One);
                            var conn1 = new LinduinoController(port1, port.Key, this.ProtocolHandlerBroker, this.settings);

                            TryRefreshSystemInfo(conn1);
                            realControllers.Add(conn1);
                            Attach(conn1);
                        }
                        catch (Exception<HardwareExceptionArgs> ex)
                        {
                            // Only hardware exceptions are caught, so the loop moves on to the
                            // next port; other exception types leave DoRefresh.
                            TraceLogger.WriteLine("Failed to create Linduino controller on refresh:\r\n{0}", ex);
                        }
                    }
                }

                // Final sweep for controllers whose port name is no longer any value in the map;
                // ToList copies first, because the list is changed while the items are visited.
                realControllers.Where(c => !regPorts.ContainsValue(c.Port.PortName))
                    .ToList()
                    .ForEach(c =>
                    {
                        realControllers.Remove(c);
                        Detach(c);
                    });
            }
        }

        /// <summary>
        /// A SecurityException from one registry tree is logged and the other tree is still read,
        /// so the map may be partial.
        /// </summary>
        private StringKeyDictionary<string> ComPortNames()
        {
            var result = new StringKeyDictionary<string>();

            using (RegistryKey local = Registry.LocalMachine)
            {
                try
                {
                    FindLinduinosInRegistry(result, local);
                }
                catch (System.Security.SecurityException ex)
                {
                    TraceLogger.WriteLine("Issue while reading Linduino Comm registry keys:\n\t{0}", ex);
                }

                try
                {
                    FindGenericInRegistry(result, local);
                }
                catch (System.Security.SecurityException ex)
                {
                    TraceLogger.WriteLine("Issue while reading Arduino/Generic Comm registry keys:\n\t{0}", ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Walks FTDIBUS\&lt;hwID&gt;\&lt;instance&gt;\Device Parameters for PortName, keeping only
        /// matching hwIDs and allowed port names. '+' in the key becomes '&amp;', the same form
        /// HandleDeviceStateChanged builds from a notification path.
        /// </summary>
        private void FindLinduinosInRegistry(Dictionary<string, string> comports, RegistryKey local)
        {
            using (RegistryKey usbBus = local.OpenSubKey(LinduinoRegKeyRoot, false))
            {
                var busddrs = usbBus?.GetSubKeyNames();

                foreach (var hwID in busddrs ?? Enumerable.Empty<string>())
                {
                    if (LinduinoVidPid.Match(hwID).Success)
                    {
                        using (RegistryKey busddr = usbBus.OpenSubKey(hwID, false))
                        {
                            busddrs = busddr?.GetSubKeyNames();

                            foreach (var devInstKey in busddrs ?? Enumerable.Empty<string>())
                            {
                                using (RegistryKey devInstKeyHandle = busddr.OpenSubKey(devInstKey, false))
                                {
                                    using (RegistryKey devInstSubKeyHandle = devInstKeyHandle?.OpenSubKey("Device Parameters", false))
                                    {
                                        var comPortNickName = devInstSubKeyHandle?.GetValue("PortName").SafeCast(string.Empty);

                                        if (!string.IsNullOrWhiteSpace(comPortNickName) && settings.IsAllowed(comPortNickName, supportedProtocols))
                                        {
                                            comports.Add(hwID.Replace('+', '&'), comPortNickName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the FTDI walk, the key comes from the SymbolicName value parsed by ArduinoHwID,
        /// not from the subkey name.
        /// </summary>
        private void FindGenericInRegistry(Dictionary<string, string> comports, RegistryKey local)
        {
            using (RegistryKey usbBus = local.OpenSubKey(ArduinoOneRegKeyRoot, false))
            {
                var busddrs = usbBus?.GetSubKeyNames();

                foreach (var devInstKeyHandle in busddrs?.Select(k => usbBus.OpenSubKey(k, false)) ?? Enumerable.Empty<RegistryKey>())
                {
                    if (devInstKeyHandle != null)
                    {
                        try
                        {
                            using (RegistryKey devInstSubKeyHandle = devInstKeyHandle.OpenSubKey("Device Parameters", false))
                            {
                                var comPortNickName = devInstSubKeyHandle?.GetValue("PortName").SafeCast(string.Empty);

                                if (!string.IsNullOrWhiteSpace(comPortNickName) && settings.IsAllowed(comPortNickName, supportedProtocols))
                                {
                                    var symbolicName = devInstSubKeyHandle?.GetValue("SymbolicName").SafeCast(string.Empty);
                                    var result = ArduinoHwID.Match(symbolicName);

                                    if (!result.Success)
                                    {
                                        // A SymbolicName that does not match is skipped; the
                                        // finally block still disposes the instance key.
                                        continue;
                                    }

                                    symbolicName = string.Join("&", result.Groups[1], result.Groups[2]);

                                    comports.Add(symbolicName, comPortNickName);
                                }
                            }
                        }
                        finally
                        {
                            devInstKeyHandle.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cleanup runs only on the first call with disposing true. disposed is set and the timer
        /// reference is cleared even if cleanup throws, so later calls and the handlers become
        /// no-ops. ControllerList is copied with ToList before each entry is detached.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock (SyncObj)
            {
                try
                {
                    if (disposing && !disposed)
                    {
                        asyncRefresher.Dispose();

                        realControllers.Clear();
                        ControllerList.ToList()
                            .ForEach(Detach);

                        foreach (var guid in DriverGuids)
                        {
                            this.usbNotifier.Deregister(guid, HandleDeviceStateChanged);
                        }

                        this.settings.Settings.SettingsUpdated -= HandleSettingsChanged;
                    }
                }
                finally
                {
                    disposed = true;
                    asyncRefresher = null;
                }
            }
        }

        /// <summary>
        /// Example path "USB#VID_2A03&amp;PID_0043#55A1#y" yields "VID_2A03&amp;PID_0043", which
        /// prefixes a key such as "VID_2A03&amp;PID_0043&amp;55A1". Only the first controller with
        /// that prefix is removed.
        /// </summary>
        private void HandleDeviceStateChanged(string instancePath, ControllerAttachmentState state)
        {
            lock (SyncObj)
            {
                if (disposed)
                {
                    return;
                }

                // A path with no '#' gives null, so no controller is removed and only the refresh
                // is scheduled.
                var hardwareId = instancePath.Split('#').ElementAtOrDefault(1)?.Replace('+', '&');
                var controller = string.IsNullOrWhiteSpace(hardwareId) ? null : realControllers.FirstOrDefault(c => c.HardwareId.StartsWithOrdinal(hardwareId));

                // A known device changing state is removed directly; a refresh 100 ms later then
                // attaches whatever is present, including arrivals.
                if (controller != null)
                {
                    realControllers.Remove(controller);
                    Detach(controller);
                }

                asyncRefresher.Change(100, Timeout.Infinite);
            }
        }

        private void HandleSettingsChanged(object sender, EventArgs e)
        {
            lock (SyncObj)
            {
                if (disposed)
                {
                    return;
                }

                // Each call restarts the 100 ms countdown, so quick successive settings updates
                // lead to one refresh.
                asyncRefresher.Change(100, Timeout.Infinite);
            }
        }

        /// <summary>
        /// isRegistered is set only after every GUID registers, so a throw leaves it false and the
        /// next refresh tries again.
        /// </summary>
        private bool CheckIsRegistered()
        {
            if (!isRegistered)
            {
                foreach (var guid in DriverGuids)
                {
                    this.usbNotifier.Register(guid, HandleDeviceStateChanged);
                }

                isRegistered = true;
            }

            return isRegistered;
        }

        #endregion
    }
}

/*
 * Drives a Linduino board over a serial port: it opens the port when locked, probes attached demo
 * boards and the running sketch, and closes the port shortly after the last unlock. Lock takes a
 * Monitor on the controller instance for reentrant, exclusive use and counts nesting in lockCnt,
 * while syncObj guards short field access. Unlock decrements the count, and at zero it starts a
 * 100 ms lazy close that a later Lock cancels through a ManualResetEventSlim. RefreshSystemInfo
 * queries QuikEval IDs, SDP EEPROMs over I2C and the sketch identity, then rebuilds system info
 * and raises SystemInfoChanged only if the comparer sees a difference. Port timeouts are
 * overridden and restored through a stack, so each OverrideTimeout call needs a matching
 * RestoreTimeout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using sdpApi1;
using sdpApi1.Descriptor;

namespace DortaTor.Csa.Hardware.LinduinoSupport
{
    /// <summary>
    /// Linduino controller class
    /// </summary>
    public sealed class LinduinoController : ISerialPortProvider, IController, IEvalSystemInfoProvider, IResourceLocker, IDisposable
    {
        /// <summary>
        /// Passed to the ProtocolHandlerManager at construction as the handler names this
        /// controller offers.
        /// </summary>
        private static readonly string[] SupportedHandlers = new []
        {
            "SpiRead", "SpiWrite", "SpiWriteRead", "I2cWriteRead", "GpioDirection",
            "GpioWrite", "FirmwareLoad", "FirmwareCheck","LinduinoCustomCommand"
        };

        //************* LINDUINO SKETCH *****************

        private static readonly string Dc590bSketch = "USBSPI,PIC,01,01,DC,DC590,----------------------";
        /// <summary>
        /// IdentifySketch compares the first reply line to "iPZ", with trailing P characters
        /// removed, against these two strings by exact ordinal match; they differ only in their
        /// third field, which decides between DC590BEnhanced and DC590B.
        /// </summary>
        private static readonly string Dc590bEnhancedSketch = "USBSPI,PIC,02,01,DC,DC590,----------------------";

        private readonly string hardwareId;
        private readonly object syncObj = new object();
        private readonly IEvalSystemComparer systemComparer = new SimpleEvalSystemComparer();
        /// <summary>
        /// Filled during identification with raw ID strings from "IPZ" and with SdpEepromDesc
        /// objects found on the "MX" pass; otherBoards gets the "MI" pass results.
        /// IdentifyQuikEvalBoards clears this list and IdentifySdpDemoBoards clears otherBoards at
        /// the start of their passes.
        /// </summary>
        private readonly List<object> quikEvalBoards = new List<object>(5);
        private readonly List<object> otherBoards = new List<object>(5);
        /// <summary>
        /// Starts in the set state, so no close is pending. BeginLazyClose resets it to arm a
        /// delayed close, and Lock sets it to cancel that close.
        /// </summary>
        private readonly ManualResetEventSlim lazyCloseCanceller = new ManualResetEventSlim(true);
        /// <summary>
        /// OverrideTimeout pushes write then read timeouts, and RestoreTimeout pops read then
        /// write, so nested overrides unwind in LIFO order.
        /// </summary>
        private readonly Stack<int> savedTimeouts = new Stack<int>();
        private IComponentInfo controllerComponentInfo;
        private SerialPort port;
        /// <summary>
        /// Counts nested Lock calls that have not yet been unlocked; it rises and falls with the
        /// reentrant Monitor ownership of this instance.
        /// </summary>
        private int lockCnt;
        private ControllerAttachmentState attachmentState;
        private IEvalSystemInfo systemInfo;
        private ActiveSketch currentSketch;
        private IProtocolHandlerManager handlerManager;
        private bool disposed;
        private SerialPortConfiguration settings;
        private IOperationMonitor statusMonitor = new SimpleOperationMonitor();
        private int defaultMilliTimeout;

		/// <summary>
		/// Only the first port open waits for the device's "P" acknowledgement; later opens just
		/// discard buffered input.
		/// </summary>
		private bool isFirstLock = true;

        /// <summary>
        /// Native buffer size
        /// </summary>
        public int NativeBufferSize { get; private set; } = 64;

        /// <summary>
        /// Linduino Controller
        /// </summary>
        /// <param name="port"><see cref="SerialPort"/></param>
        /// <param name="hardwareId">Linduino hardware Id</param>
        /// <param name="broker">Linduino transaction broker</param>
        /// <param name="settings"></param>
        internal LinduinoController(
            SerialPort port,
            string hardwareId,
            ITransactionBroker broker,
            SerialPortConfiguration settings)
        {
            port.AssertNotNull("port");
            hardwareId.AssertNotNullOrEmpty("hardwareId");
            broker.AssertNotNull("broker");
            settings.AssertNotNull("settings");

            this.port = port;
            this.hardwareId = hardwareId;

            this.settings = settings;

            // Builds an initial system info with no boards and a NotSupported sketch, so
            // SystemInfo and ControllerComponentInfo are non-null before the first
            // RefreshSystemInfo.
            this.systemInfo = LinduinoSystemInfoBuilder.BuildSystemInfo(this.hardwareId, Enumerable.Empty<string>(), Enumerable.Empty<string>(),ActiveSketch.NotSupported);
            // First() throws if the built info has no components; the first component is taken as
            // the controller's own.
            this.controllerComponentInfo = this.systemInfo.Components.Select(comp => comp.Info).First();

            this.handlerManager = new ProtocolHandlerManager(this, "Hardware.LinduinoSupport", broker, SupportedHandlers);

            // Occasionally the port times out the first time we try to communicate with it, so we are setting to a
            // rather long Timeout for this lock.
            this.port.WriteTimeout = 1000;
            this.port.ReadTimeout = 1000;

            // Checks the OS port list; this may already set the state to Attached and raise
            // AttachmentStateChanged during construction.
            this.RefreshAttachedState(false);

            // This is the wait time for the parameterless Lock, not a port read or write timeout.
            this.DefaultMilliTimeout = 1000;
        }

        #region IController Members

        /// <summary>
        /// Attachment state changed
        /// </summary>
        public event EventHandler<AttachmentEventArgs> AttachmentStateChanged;

        /// <summary>
        /// System info refreshed
        /// </summary>
        public event EventHandler SystemInfoChanged;

        /// <summary>
        /// Controller attachment category
        /// </summary>
        public ControllerAttachmentCategory AttachmentCategory
        {
            get { return ControllerAttachmentCategory.Comm; }
        }


        /// <summary>
        /// Attachment state of the Linduino
        /// </summary>
        public ControllerAttachmentState AttachmentState
        {
            get
            {
                lock (this.syncObj)
                {
                    // Each read polls the OS port list again, and it can close the port and raise
                    // AttachmentStateChanged if the port has disappeared.
                    this.RefreshAttachedState(false);
                    return this.attachmentState;
                }
            }
        }

        /// <summary>
        /// Unique Linduino hardware ID
        /// </summary>
        public string HardwareId
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.hardwareId;
                }
            }
        }

        /// <summary>
        /// Linduino is currently locked
        /// </summary>
        public bool IsLocked
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.lockCnt > 0;
                }
            }
        }

        /// <summary>
        /// Specify the time out time in milliseconds
        /// </summary>
        public int DefaultMilliTimeout
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.defaultMilliTimeout;
                }
            }
            set
            {
                lock (this.syncObj)
                {
                    defaultMilliTimeout = value;
                }
            }
        }

        /// <summary>
        /// <see cref="IProtocolHandlerManager"/>
        /// </summary>
        public IProtocolHandlerManager ProtocolHandlerManager
        {
            get
            {
                // Not guarded by syncObj; after Dispose this returns null.
                return this.handlerManager;
            }
        }

        /// <summary>
        /// <see cref="IOperationMonitor"/>
        /// </summary>
        public IOperationMonitor Status
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.statusMonitor;
                }
            }
        }

        #endregion

        #region IEvalSystemInfoProvider Members

        /// <summary>
        /// Evaluation system comparer
        /// </summary>
        public IEvalSystemComparer SystemComparer
        {
            get { return this.systemComparer; }
        }

        /// <summary>
        /// Evaluation system Info
        /// </summary>
        public IEvalSystemInfo SystemInfo
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.systemInfo;
                }
            }
        }

        /// <summary>
        /// Controller Component
        /// </summary>
        public IComponentInfo ControllerComponentInfo
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.controllerComponentInfo;
                }
            }
        }
        #endregion


        /// <summary>
        /// Serial Port
        /// </summary>
        public SerialPort Port
        {
            get
            {
                return port;
            }
        }

        /// <summary>
        /// Controller is hidden
        /// </summary>
        public bool IsHidden
        {
            get
            {
                return false;
            }
        }

        #region Public Methods

        /// <summary>
        /// Identifies this Controller
        /// </summary>
        /// <remarks>
        /// Flashes the board LED.
        /// </remarks>
        public void Identify()
        {
            // Waits at most 100 ms for exclusive ownership. syncObj is then held for the whole
            // flashing sequence, so guarded getters on other threads block until it finishes.
            this.Lock(100);

            lock (this.syncObj)
            {
                try
                {
                    // Flash the LEDs of this board in 5 rounds of 10
                    for (int j = 0; j < 5; j++)
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            // Each "FZ" is answered with one line, which is read so replies do not
                            // pile up in the input buffer. Five rounds of ten give 50 commands,
                            // plus 250 ms of sleeps.
                            port.Write("FZ");
                            port.ReadLine();

                        }

                        Thread.Sleep(50);
                    }
                }
                catch (Exception ex)
                {
                    // The error is posted to the monitor and rethrown unchanged; the finally block
                    // unlocks on both paths.
                    Status.PostOperationException(ex, "Operation: Identify Controller - Error Occurred");
                    throw;
                }
                finally
                {
                    this.Unlock();
                }
            }
        }

        /// <summary>
        /// Tries to retrieve the target interface.
        /// </summary>
        /// <typeparam name="T">Interface which to retrieve.</typeparam>
        /// <param name="target">The interface.</param>
        /// <returns>True if the interface could be retrieved, false otherwise.</returns>
        public bool TryGetInterface<T>(out T target) where T : class
        {
            target = default(T);

            // Succeeds only when T is ISerialPortProvider or a type it can be assigned to, such as
            // object. Asking for LinduinoController itself returns false with target null.
            if (typeof(T).IsAssignableFrom(typeof(ISerialPortProvider)))
            {
                target = this as T;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the System Info object to reflect the current connected state
        /// </summary>
        public void RefreshSystemInfo()
        {
            // Kept outside the lock so SystemInfoChanged is raised after both syncObj and the
            // controller lock are released.
            bool firePropertyChanged = false;

            this.Lock(100);

            lock (this.syncObj)
            {
                try
                {
                    // Uses 500 ms read and write timeouts for the whole probe.
                    // ReadAndParseSdpEeproms nests a 1000 ms override inside this, and the finally
                    // block restores the previous values.
                    this.OverrideTimeout(500);

                    // Report activity
                    Status.UpdateOperationState(ControllerOperationState.Working, "Operation: Refresh System Info");

                    // IdentifyDemoBoards re-enters Lock, which succeeds because Monitor is
                    // reentrant; lockCnt goes 1→2→1, so its Unlock does not start a lazy close. It
                    // already ends with IdentifySketch, and the call below queries again; that
                    // second result is the one used.
                    this.IdentifyDemoBoards();

                    this.IdentifySketch();

                    IEvalSystemInfo newInfo = LinduinoSystemInfoBuilder.BuildSystemInfo(
                                                    this.hardwareId, this.quikEvalBoards, this.otherBoards, this.currentSketch);

                    // Both systemInfo and controllerComponentInfo are replaced only when the
                    // comparer reports a mismatch with the current info.
                    firePropertyChanged = !this.SystemComparer.IsMatch(newInfo, systemInfo);

                    if (firePropertyChanged)
                    {
                        systemInfo = newInfo;
                        controllerComponentInfo = systemInfo.Components.Select(comp => comp.Info).First();
                    }

                     // Report activity
                    Status.UpdateOperationState(ControllerOperationState.Complete, "Operation: Refresh System Info - Success");
                }
                catch (Exception ex)
                {
                    // Any failure, including a lock timeout inside identification, is wrapped as a
                    // hardware exception, and no Complete state is posted.
                    throw new Exception<HardwareExceptionArgs>(new LinduinoHardwareExceptionArgs(), "Exception Refreshing System Info", ex);
                }
                finally
                {
                    this.RestoreTimeout();
                    this.Unlock();
                }
            }

            // Post updates to listeners 
            if (firePropertyChanged)
            {
                // Raised here, outside the lock, and only when the info actually changed.
                this.OnSystemInfoChanged();
            }
        }

        /// <summary>
        /// Locks the controller
        /// </summary>
        public void Lock()
        {
            Lock(DefaultMilliTimeout);
        }

        /// <summary>
        /// Lock for the specified amount of time
        /// </summary>
        /// <param name="milliTimeout">Lock timeout</param>
        public void Lock(int milliTimeout)
        {
            // The Monitor is taken on this instance rather than syncObj, giving reentrant
            // ownership that spans calls up to the matching Unlock. A second thread waits up to
            // milliTimeout, then gets a posted TimeoutException.
            if (!Monitor.TryEnter(this, milliTimeout))
            {
                throw Status.PostOperationException(
                    new TimeoutException("Timed out waiting for device lock"), "Timed out waiting for device lock");
            }

            try
            {
                lock (this.syncObj)
                {
                    // The port is opened only when it is closed, either before first use or after
                    // a lazy close completed.
                    if (!port.IsOpen)
                    {
                        int bufferSize;

                        // Applies the configured settings to the port and returns the buffer size
                        // that becomes NativeBufferSize.
                        settings.UpdatePortSettings(port, out bufferSize);

                        NativeBufferSize = bufferSize;

                        port.Open();

						// On the first lock, wait for the device to acknowledge before continuing
						if (isFirstLock)
						{
							try
							{
								var stopWatch = Stopwatch.StartNew();

                                // Allows up to 2000 ms for the first handshake.
                                this.OverrideTimeout(2000);

                                // "PZ" gets a reply ending in "P". Lines are read until one ends
                                // with "P", discarding anything the board sent earlier.
                                port.Write("PZ"); // discard previous data
                                String ackData = port.ReadLine();
								while (!ackData.EndsWithOrdinal("P"))
									ackData = port.ReadLine();

                                stopWatch.Stop();
								// A TimeoutException from the handshake is swallowed, so a silent
								// board still lets the lock succeed.
								TraceLogger.WriteLine("Time for Linduino int {0}ms", stopWatch.ElapsedMilliseconds);
							}
							catch (TimeoutException)
							{
							}
							finally
							{
								// Cleared even after a timeout, so the handshake is tried once per
								// controller instance.
								RestoreTimeout();
								isFirstLock = false;
							}
						}
                        else
                    {
                        // Drops stale bytes from earlier sessions, so the next ReadLine sees only
                        // replies to new commands.
                        port.ReadExisting();
                    }

                    }
                    else if (port.IsOpen && lockCnt == 0)
                    {
                        // Cancel closing the Linduino because of lazy close 
                        lazyCloseCanceller.Set();
                    }

                    // Reached when the port was just opened, and also when it was already open. In
                    // the second case with lockCnt 0, the Set above cancels a close that
                    // BeginLazyClose left pending.
                    lockCnt++;
                }
            }
            catch (Exception e)
            {
                // Release the lock on the object 
                Monitor.Exit(this);

                // The Monitor was released just above, so a failed open leaves the controller
                // unlocked with lockCnt unchanged before the wrapped exception is thrown.
                Status.PostOperationException(e, "Operation: Lock Controller - Device not available!");

                // Wrap up the exception as a hardware exception
                throw new Exception<HardwareExceptionArgs>(
                    new LinduinoHardwareExceptionArgs(), "Timed out waiting for device lock", e);
            }
        }

        /// <summary>
        /// Unlocks Linduino
        /// </summary>
        public void Unlock()
        {
            lock (this.syncObj)
            {
                // Can not unlock a com port that is not locked! 
                if (!IsLocked)
                {
                    // An Unlock without an outstanding Lock does nothing. Otherwise it must run on
                    // the thread that called Lock, because Monitor.Exit throws
                    // SynchronizationLockException for a thread that does not own it.
                    return;
                }

                // Release the lock on the object
                Monitor.Exit(this);

                this.lockCnt--;

                try
                {
                    if (this.lockCnt == 0 && port.IsOpen)
                    {
                        // The last unlock does not close the port at once. It starts a 100 ms
                        // delayed close, so a quick re-lock reuses the open port.
                        this.BeginLazyClose();
                    }
                }
                catch (System.IO.IOException e)
                {
                    TraceLogger.WriteLine("Error occured while closing Linduino Com Port:\r\n{0}", e);
                }


            }
        }

        #endregion

        #region Private IDisposable Members

        /// <summary>
        /// Dispose on Garbage collection
        /// </summary>
        ~LinduinoController()
        {
            // Passes disposing false, which skips port cleanup and only clears references and sets
            // disposed.
            this.Dispose(false);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // Make sure we are taken off of the garbage collection list
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            lock (this.syncObj)
            {
                try
                {

                    // A repeated Dispose(true) skips cleanup because disposed is already set.
                    if (disposing
                        && !this.disposed)
                    {
                        // Clean up using last known info 
                        this.RefreshAttachedState(true);

                        // Disposing the event makes a pending lazy-close task's Wait throw
                        // ObjectDisposedException, so that task returns without touching the port.
                        this.lazyCloseCanceller.Dispose();

                        // Make sure to close the connection before we let this go.
                        if (port != null
                            && port.IsOpen)
                        {
                            port.Close();
                        }
                    }
                }
                catch (System.IO.IOException e)
                {
                    TraceLogger.WriteLine("Error while cleaning up Linduino Controller:\r\n{0}", e);
                }
                finally
                {
                    // Runs for both Dispose and the finalizer. After this, members that use port,
                    // Status, handlers or settings see null.
                    this.port = null;
                    this.AttachmentStateChanged = null;
                    this.SystemInfoChanged = null;

                    statusMonitor = null;
                    this.handlerManager = null;
                    this.settings = null;

                    this.disposed = true;
                }
            }
        }
        #endregion


        /// <summary>
        /// Closes the Linduino connection after a short window. 
        /// </summary>
        private void BeginLazyClose()
        {
            // Arms the pending close; a Lock within the next 100 ms sets the event and cancels it.
            this.lazyCloseCanceller.Reset();

            // Runs on a thread-pool thread, so Unlock returns without waiting.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Returns true if Lock set the event within 100 ms, which cancels the close. A
                    // false result means the window expired, so the close goes ahead.
                    if (lazyCloseCanceller.Wait(100))
                    {
                        // Close was cancelled
                        return;
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Controller was disposed, which already closed the port
                    return;
                }

                // Rechecks under syncObj because a Lock or Dispose may run between the Wait timing
                // out and this lock being taken. Lock sets the event while holding syncObj, so the
                // check sees a consistent state.
                lock (this.syncObj)
                {
                    // Double-check we weren't cancelled while waiting for lock
                    if (this.disposed || lazyCloseCanceller.IsSet)
                    {
                        return;
                    }

                    try
                    {
                        port.Close();
                    }
                    catch (System.IO.IOException e)
                    {
                        TraceLogger.WriteLine("Error occured while closing Linduino Com Port:\r\n{0}", e);
                    }

                }
            });
        }
 
        #region Private Methods

        private void RefreshAttachedState(bool forceDetach)
        {
            ControllerAttachmentState state = ControllerAttachmentState.Detached;

            try
            {
                // Compares ordinally and ignores case, so a port named "com3" matches a listed
                // "COM3". forceDetach skips the lookup.
                if (!forceDetach
                    && SerialPort.GetPortNames().Any(n => port.PortName.EqualsOrdinal(n, true)))
                {
                    state = ControllerAttachmentState.Attached;
                }
                else
                {
                    // A port that is missing or forced detached is closed, so a removed device
                    // does not keep an open handle.
                    if (port.IsOpen)
                    {
                        port.Close();
                    }

                    state = ControllerAttachmentState.Detached;
                }

            }
            catch (Exception e)
            {
                // Errors are only logged. state still holds its value from before the failure, so
                // an exception from GetPortNames or Close yields Detached.
                TraceLogger.WriteLine("Issue refreshing attachment state {0}", e);
            }
            finally
            {
                // The event fires only on a change. The constructor's call compares against the
                // field's default value.
                if (state != attachmentState)
                {
                    attachmentState = state;
                    OnAttachmentStateChanged();
                }
            }
        }
        #endregion

        #region Identification

        /// <summary>
        /// Identifies all attached evalboards in the platform
        /// </summary>
        private  void IdentifyDemoBoards()
        {
            // Holds the controller lock for the three probes; this is reentrant when called from
            // RefreshSystemInfo.
            this.Lock(100);
            try
            {
                this.IdentifyQuikEvalBoards();
                this.IdentifySdpDemoBoards();
                this.IdentifySketch();

            }
            finally
            {
                this.Unlock();
            }
        }

        /// <summary>
        /// Identifies Active Linduino sketch
        /// </summary>
        private  void IdentifySketch()
        {
            try
            {
                // The first reply line has whitespace and null characters trimmed. Further lines
                // are read until one ends with "P", which drains the rest of the reply.
                Port.Write("iPZ");
                var devType = Port.ReadLine().Trim().Trim(default(char));

                string ackData = devType;
                while (!ackData.EndsWithOrdinal("P"))
                    ackData = Port.ReadLine();

                // Only the first line is compared, after trailing P characters are stripped; for
                // example "ABCP" becomes "ABC".
                devType = devType.TrimEnd("P".ToCharArray());

                if (devType.EqualsOrdinal(Dc590bEnhancedSketch , false))
                {
                    this.currentSketch = ActiveSketch.DC590BEnhanced;
                }
                else if (devType.EqualsOrdinal(Dc590bSketch , false))
                {
                    this.currentSketch = ActiveSketch.DC590B;
                }
                else
                {
                    // For an unrecognised ID, a lone "P" is sent. A reply ending in "P" marks a
                    // responsive but unknown sketch, and anything else marks NotSupported.
                    Port.Write("P");
                    if (Port.ReadLine().Trim().Trim(default(char)).EndsWithOrdinal("P"))
                    {
                        this.currentSketch = ActiveSketch.UnknownOrCustom;
                    }
                    else
                    {
                        this.currentSketch = ActiveSketch.NotSupported;
                    }
                }
            }
            catch
            {
                // Any failure, including a read timeout, yields NotSupported and is not
                // propagated.
                this.currentSketch = ActiveSketch.NotSupported;
            }
        }

        /// <summary>
        /// Identify attached QuikEval boards
        /// </summary>
        private  void IdentifyQuikEvalBoards()
        {
            this.quikEvalBoards.Clear();
            // A first reply line starting with "P" is treated as no board present.
            port.Write("IPZ");
            // Null characters are removed and the line is trimmed before the checks below.
            string data = port.ReadLine().Replace("\0", string.Empty).Trim();
            if (!data.StartsWithOrdinal("P"))
            {
                string ackData = data;
                // Lines are read and logged until one ends with "P", so the whole reply is
                // consumed.
                while (!ackData.EndsWithOrdinal("P"))
                {
                    ackData = port.ReadLine();
                    TraceLogger.WriteLine("Received pingback: {0}", ackData);
                }
                // Whitespace-only data falls through to the "No Demo Board" log.
                if (!string.IsNullOrWhiteSpace(data))
                {
                    // Trailing P characters are stripped before storing, for example "ABCP"
                    // becomes "ABC".
                    this.quikEvalBoards.Add(data.TrimEnd("P".ToCharArray()));

                    TraceLogger.WriteLine(" Demo Board Detected : " + this.quikEvalBoards.OfType<string>().Last());
                    return;
                }
            }

            TraceLogger.WriteLine(" No Demo Board Attached ");
        }

    
        /// <summary>
        /// Identifies all attached SDP EEProm boards
        /// </summary>
        private void IdentifySdpDemoBoards()
        {
            this.otherBoards.Clear();
            StringBuilder cmdBuilder = new StringBuilder();
            cmdBuilder.Append("t");
            for (int i = 80; i <= 87; i++)
            {
                this.AddReadSdpEepromCmds(cmdBuilder, i, 0, 0);
            }
            // The batch is "t", then eight address-only probes for slave addresses 80 to 87 with
            // count 0, then "u".
            cmdBuilder.Append("u");

            // A component ID ending with "LinduinoBoard" gets two passes, "MI" then "MX"; any
            // other ID gets only "MI".
            foreach (var sclSpeed in ControllerComponentInfo.ComponentId.EndsWithOrdinal("LinduinoBoard") ? new[] { "MI", "MX" } : new[] { "MI" })
            {
                cmdBuilder.Append(sclSpeed);
                cmdBuilder.Append("w");
                this.port.Write(cmdBuilder.ToString());
                // Cleared after sending, so on the "MX" pass the string written is just "MXw".
                // Eight reply lines are read in both passes.
                cmdBuilder.Clear();

                var validEeproms = new List<int>();
                for (int i = 80; i <= 87; i++)
                {
                    // One line is read per address from 80 to 87, in order. ReadLine is the left
                    // operand, so all eight lines are consumed even for addresses already in
                    // otherBoards. A line starting with "N" counts as no device, and addresses
                    // found on the "MI" pass are skipped so a board is not listed twice.
                    if (!this.port.ReadLine().StartsWithOrdinal("N")
                        && !this.otherBoards.OfType<SdpEepromDesc>()
                                            .Any(e => e.SlaveAddress == i))
                    {
                        validEeproms.Add(i);
                    }
                }

                // ToList runs the lazy iterator now, while the port is locked and before the next
                // pass writes to it.
                List<SdpEepromDesc> eepromResults = this.ReadAndParseSdpEeproms(validEeproms).ToList();

                if (sclSpeed.EqualsOrdinal("MX"))
                {
                    this.quikEvalBoards.AddRange(eepromResults);
                }
                else
                {
                    this.otherBoards.AddRange(eepromResults);
                }

                // For each EEPROM found, one string in quikEvalBoards that starts with "????" is
                // removed, if any. For example, two EEPROMs and three such entries leave one
                // entry.
                for (int i = 0; i < eepromResults.Count; i++)
                {
                    // Check if last QuikEval board is "????[XXXX]" and remove it, since we found the EEPROM data
                    string lastBoard = this.quikEvalBoards.OfType<string>().FirstOrDefault(s => s.StartsWithOrdinal("????"));
                    if (!string.IsNullOrEmpty(lastBoard))
                    {
                        this.quikEvalBoards.Remove(lastBoard);
                    }
                }
            }
        }

        /// <summary>
        /// Read and Parses all the SDP EEPROM information on the attached boards
        /// </summary>
        /// <param name="validEeproms">Found EEPROM's</param>
        /// <returns>Collection of SDP EEPROM information</returns>
        private  IEnumerable<SdpEepromDesc> ReadAndParseSdpEeproms(IEnumerable<int> validEeproms)
        {
            StringBuilder cmdBuilder = new StringBuilder();

            foreach (var i in validEeproms)
            {
                // Read header (first 10 bytes)
                cmdBuilder.Clear();
                // Reads the 10-byte header from offset 0; the reply line is hex text, two
                // characters per byte.
                this.AddReadSdpEepromCmds(cmdBuilder, i, 0, 10);
                this.port.Write(cmdBuilder.ToString());

                string response = this.port.ReadLine();

                // Get Signature "ADISDP"
                byte sig1 = byte.Parse(response.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                byte sig2 = byte.Parse(response.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                byte sig3 = byte.Parse(response.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                byte sig4 = byte.Parse(response.Substring(6, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                byte sig5 = byte.Parse(response.Substring(8, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                byte sig6 = byte.Parse(response.Substring(10, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                // Header bytes 0 to 5, at characters 0 to 11, become text through the port's
                // encoding. Only an exact ordinal "ADISDP" continues; other addresses yield
                // nothing.
                string sig = this.port.Encoding.GetString(new byte[] { sig1, sig2, sig3, sig4, sig5, sig6 });

                if (sig.EqualsOrdinal("ADISDP", false))
                {
                    // Get remaining length (little endian)

                    byte rem1 = byte.Parse(response.Substring(16, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    byte rem2 = byte.Parse(response.Substring(18, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    // Header bytes 8 and 9, at characters 16 to 19, form a little-endian length.
                    // For example, rem1 0x40 and rem2 0x01 give 0x0140 = 320, and 310 after the
                    // subtraction below.
                    int remainingLen = rem2 << 8 | rem1;
                    remainingLen -= 10; // -10 because we already read 10 bytes in the first SDP EEProm IIC read.

                    // A length of 10 or less yields no descriptor for this address.
                    if (remainingLen > 0)
                    {
                        // Read full information
                        byte[] bytes = new byte[remainingLen];
                        int bytesPerRead = 128;
                        try
                        {
                            this.OverrideTimeout(1000);
                            // With 310 bytes remaining, batches at index 0, 128 and 256 read 128,
                            // 128 and 54 bytes from EEPROM offsets 10, 138 and 266.
                            for (int index = 0; index < remainingLen; index += bytesPerRead)
                            {
                                // On the last batch only read what remains
                                cmdBuilder.Clear();
                                int bytesToRead = (index + bytesPerRead) > remainingLen ? remainingLen - index : bytesPerRead;
                                this.AddReadSdpEepromCmds(cmdBuilder, i, (ushort)(index + 10), bytesToRead);
                                this.port.Write(cmdBuilder.ToString());

                                response = this.port.ReadLine();
                                for (int byteInBatch = 0; byteInBatch < bytesToRead; ++byteInBatch)
                                {
                                    // A reply shorter than bytesToRead hex pairs makes Substring
                                    // throw, which ends the enumeration and reaches
                                    // RefreshSystemInfo's wrapper.
                                    bytes[index + byteInBatch] = byte.Parse(response.Substring(byteInBatch * 2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                                }
                            }
                        }
                        finally
                        {
                            this.RestoreTimeout();
                        }

                        // Let's parse & save the information
                        SdpEepromDesc desc = new SdpEepromDesc() { SlaveAddress = i, FormatRevision = 1, Length = remainingLen };
                        desc.ParseDes(bytes);
                        // Because of yield, the port I/O for each address happens only when the
                        // caller enumerates.
                        yield return desc;
                    }
                }
            }
        }

        /// <summary>
        /// Appends one EEPROM transaction as command letters and hex bytes. For slave 80, offset 10
        /// and count 3 it appends "sSA0S00S0AsSA1QQRpZ"; with count 0 it appends only "sSA0pZ", an
        /// address probe.
        /// </summary>
        private void AddReadSdpEepromCmds(StringBuilder cmdBuilder, int slaveAddress, ushort offset, int count)
        {
            // Prepare to begin a transaction
            cmdBuilder.Append("s");

            // Assert (Hardware) SDA and SCL pin
            cmdBuilder.Append("S");
            // Shifting the 7-bit address left leaves the I2C write bit at 0; 80 gives A0.
            cmdBuilder.AppendFormat("{0:X2}", slaveAddress << 1);

            // This means we are doing a full read
            if (count > 0)
            {
                // Write the index at which we want to read from
                cmdBuilder.Append("S");
                cmdBuilder.AppendFormat("{0:X2}", (offset >> 8) & 0xFF); // Offset MSB
                cmdBuilder.Append("S");
                cmdBuilder.AppendFormat("{0:X2}", (offset >> 0) & 0xFF); // Offset LSB

                // Change the direction
                cmdBuilder.Append("s");
                cmdBuilder.Append("S");
                // Sets the I2C read bit, so 80 gives A1.
                cmdBuilder.AppendFormat("{0:X2}", (slaveAddress << 1) | 0x01);

                // Read the data out
                for (int i = 0; i < count - 1; ++i)
                {
                    // Ack each read with a 0
                    cmdBuilder.Append("Q");
                }
                // We need to issue a NACK to the last reading that we do
                cmdBuilder.Append("R");
            }
            // Deassert (Hardware) SDA and SCL pin
            cmdBuilder.Append("p");

            // End of query (for multiple EEPROM checks)
            cmdBuilder.Append("Z");

        }
        #endregion




        /// <summary>
        /// Saves both current timeouts, then sets both to milliTimeout.
        /// </summary>
        private void OverrideTimeout(int milliTimeout)
        {
            this.savedTimeouts.Push(this.port.WriteTimeout);
            this.savedTimeouts.Push(this.port.ReadTimeout);
            this.port.WriteTimeout = milliTimeout;
            this.port.ReadTimeout = milliTimeout;
        }

        private void RestoreTimeout()
        {
            // Does nothing unless at least one pair has been saved, so an extra restore leaves the
            // current timeouts.
            if (this.savedTimeouts.Count >= 2)
            {
                this.port.ReadTimeout = this.savedTimeouts.Pop();
                this.port.WriteTimeout = this.savedTimeouts.Pop();
            }
        }

        /// <summary>
        /// Raises the attachment state changed event.
        /// </summary>
        private void OnAttachmentStateChanged()
        {
            // The event field is passed by ref to the Raise helper along with this controller and
            // its current state.
            new AttachmentEventArgs(this.attachmentState,
                    this).Raise(this, ref this.AttachmentStateChanged);

        }

        /// <summary>
        /// Raises the system info changed event.
        /// </summary>
        private void OnSystemInfoChanged()
        {
            new EventArgs().Raise(this, ref this.SystemInfoChanged);
        }




    }
}

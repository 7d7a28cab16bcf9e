/*
 * Finds clock evaluation boards on USB and keeps the inherited controller list in step with them.
 * DoRefresh polls the driver: it maps each found handle to its device instance path, detaches
 * listed controllers whose path is missing or that report Detached, then refreshes system info on
 * known controllers or creates and attaches a new ClockController. HandlerDeviceStateChanged
 * reacts to per-device attach and detach events from the USB notifier. Refresh, events and Dispose
 * all run under SyncObj. Registration with the notifier happens at construction, and Dispose
 * deregisters and detaches every controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.ClockSupport
{
    /// <summary>
    /// SyncObj, ControllerList, Attach, Detach, BoardRepository and ProtocolHandlerBroker come from
    /// ControllerFinderBase; DoRefresh overrides its refresh step.
    /// </summary>
    public sealed class ClockControllerFinder : ControllerFinderBase, IDisposable
    {
        /// <summary>
        /// Both ID arrays are passed together to every FindHardware call.
        /// </summary>
        private static int[] supportedVids = new[] { 0x0456, 0x0456 }; // Supported Vendor IDs
        private static int[] supportedPids = new []{0xEE25,0xEE2B }; // Supported product IDs = ADC/DAC evaluation, boot code

        private const string UsbDriverName = @"Drivers\RALDAREN_CYUSB.sys";
        private bool disposed = false;
        private bool isRegistered = false;

        /// <summary>
        /// Event source for attach and detach notifications; it must be set before
        /// CheckIsRegistered runs.
        /// </summary>
        private IUsbAttachmentNotifier usbNotifier;

        // GUID used to register Dual ADC Hardware Interface GUID on USB bus, from driver development
        private static Guid lrfGuid = new Guid("{D2958cfd-f0e1-4752-8aff-06d5b4411024}");

        /// <summary>
        /// Construct a controller finder, respository of known controllers
        /// </summary> 
        public ClockControllerFinder(Evaluation.IEvalComponentRepository repo, ITransactionBroker handlerBroker, IUsbAttachmentNotifier usbNotifier) :
            base(repo, handlerBroker)
        {
            // The builder is a single static instance, so this sets the repository used for system
            // info by every ClockController, including those built later in DoRefresh.
            ClockSystemInfoBuilder.SetComponentRepo(this.BoardRepository);
            this.usbNotifier = usbNotifier;
            // Registers at once so attach events arrive from construction on; usbNotifier is
            // assigned on the line above because CheckIsRegistered needs it.
            CheckIsRegistered();
        }

        #region IDispose

        /// <summary>
        /// Called to perform common finalization on an object.
        /// </summary>
        ~ClockControllerFinder()
        {
            Dispose(false);
        }

        /// <summary>
        /// Call when done with the object to perform common finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); // Take this object off the finalization queue 
        }

        /// <summary>
        /// Refresh controller list, normally called internally
        /// </summary>
        protected override void DoRefresh()
        {
            lock (this.SyncObj)
            {
                // CheckIsRegistered registers if needed and then returns true, so in practice only
                // a disposed finder skips the refresh.
                if (disposed || !CheckIsRegistered())
                {
                    /* 
                     * avoid doing anything
                     */
                    return;
                }

                // A handle whose instance path cannot be read is logged and left out, so its board
                // counts as not found below and any controller for it gets detached.
                Dictionary<int, String> foundHandleMap = new Dictionary<int, String>();
                foreach (int hdl in RaldarenClockEval.FindHardware(supportedVids, supportedPids))
                {
                    try
                    {
                        foundHandleMap.Add(hdl, RaldarenClockEval.GetDeviceInstancePath(hdl));
                    }
                    catch (Csa.Exceptions.Exception<HardwareExceptionArgs> ex)
                    {
                        Csa.Logging.TraceLogger.WriteLine("Faulty device handle, could not retrieve device instance path:\n{0}", ex);
                    }
                }
                // Controllers match by HardwareId, which is the device instance path. The query is
                // copied to a list before ForEach, so Detach runs only after enumeration of
                // ControllerList has finished.
                String[] ctrlIds = foundHandleMap.Values.ToArray();

                // detach any controllers we cannot find
                this.ControllerList
                    .Where(ctrl => !ctrlIds.Contains(ctrl.HardwareId) ||
                                   ctrl.AttachmentState == ControllerAttachmentState.Detached)
                    .ToList()
                    .ForEach(this.Detach);

                /* 
                 * for devices that are there, attach or refresh information 
                 */
                foreach (KeyValuePair<int, String> handlePathPair in foundHandleMap.Where(c => RaldarenClockEval.IsConnected(c.Key)))
                {
                    ClockController ctrl = null;
                    // Known controllers only have their system info re-read. New ones read it
                    // themselves in the ClockController constructor.
                    if (this.TryLookupController(handlePathPair.Value, out ctrl))
                    {
                        // refresh the system information in case we swapped boards under a running program
                        this.TryRefreshSystemInfo(ctrl);
                    }
                    else
                    {
                        try
                        {
                            // The constructor talks to the board, checking connection and reading
                            // vendor, product and board IDs, so it can throw. Hardware exceptions
                            // are logged and that board is skipped for this pass.
                            ctrl = new ClockController(handlePathPair.Key, handlePathPair.Value, this.ProtocolHandlerBroker);
                            this.Attach(ctrl);
                        }
                        catch (Csa.Exceptions.Exception<HardwareExceptionArgs> ex)
                        {
                            Csa.Logging.TraceLogger.WriteLine("Failed to create clock controller on refresh:\r\n{0}", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Helper to perform common finalization.
        /// </summary>
        /// <param name="disposing">Indicates that Dispose() is calling.</param>
        private void Dispose(bool disposing)
        {
            lock (this.SyncObj)
            {
                try
                {
                    if (disposing && !this.disposed && isRegistered)
                    {
                        // Takes the count first and detaches the current first entry on each pass,
                        // instead of enumerating ControllerList while Detach runs.
                        int ctrlCnt = this.ControllerList.Count();
                        for (int idx = 0; idx < ctrlCnt; idx++)
                        {
                            this.Detach(this.ControllerList.First());
                        }

                        // Deregistering needs the same GUID and handler that CheckIsRegistered
                        // registered.
                        usbNotifier.Deregister(lrfGuid, HandlerDeviceStateChanged);
                    }
                }
                finally
                {
                    // The finally block sets both flags even if a detach or deregister throws, so
                    // a later Dispose or event call does nothing more.
                    isRegistered = false;
                    disposed = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// For an Attached event with no matching controller, it enumerates driver handles again
        /// and takes the first whose instance path equals hardwareId. If none matches, First
        /// throws, and the catch-all logs it. For a Detached event it detaches a known controller.
        /// Other combinations are ignored.
        /// </summary>
        private void HandlerDeviceStateChanged(string hardwareId, ControllerAttachmentState state)
        {
            lock (this.SyncObj)
            {
                // Events that arrive after Dispose are dropped.
                if (disposed)
                {
                    return;
                }
                IController ctrl = this.ControllerList.FirstOrDefault(c => c.HardwareId == hardwareId);
                if (state == ControllerAttachmentState.Attached && ctrl == null)
                {
                    try
                    {
                        int deviceHandle = RaldarenClockEval.FindHardware(supportedVids, supportedPids)
                                                       .First(h => RaldarenClockEval.GetDeviceInstancePath(h) == hardwareId);
                        this.Attach(new ClockController(deviceHandle, hardwareId, this.ProtocolHandlerBroker));
                    }
                    catch (Exception ex)
                    {
                        Csa.Logging.TraceLogger.WriteLine("Failed to create clock controller on attach event: \n" + ex);
                    }
                }
                else if (state == ControllerAttachmentState.Detached && ctrl != null)
                {
                    this.Detach(ctrl);
                }
            }
        }

        /// <summary>
        /// Registers only once. Later calls just return the flag, which is then true.
        /// </summary>
        private bool CheckIsRegistered()
        {
            if (!isRegistered)
            {
                usbNotifier.Register(lrfGuid, HandlerDeviceStateChanged);
                isRegistered = true;
            }

            return isRegistered;
        }

    }
}

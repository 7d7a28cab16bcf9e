/*
 * Discovers USBi boards through a CyUSB device list and keeps the base class's controller list in
 * step with them. A refresh creates the device list on first use and collects the paths of devices
 * whose vendor and product IDs match. It then detaches controllers whose path is gone or that
 * report Detached, and attaches a new UsbiController for each matching path not yet listed. A
 * plug-and-play callback updates the device list and runs the same refresh. The constructor points
 * the shared system info builder at the board repository that controller construction depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using CyUSB;

namespace DortaTor.Csa.Hardware.UsbiSupport
{
    public sealed class UsbiControllerFinder : ControllerFinderBase, IDisposable
    {
        // Note: The current implementation doesn't use the attached callback to generate attach & detach
        // events asynchronously but instead does it in refresh path.

        public UsbiControllerFinder(IEvalComponentRepository repo, ITransactionBroker handlerBroker)
            : base(repo, handlerBroker)
        {
            // Must precede any refresh, since building a controller's system info looks up the
            // component in this repository.
            UsbiSystemInfoBuilder.SetComponentRepo(BoardRepository);
        }

        protected override void DoRefresh()
        {
            lock (this.SyncObj)
            {
                if (this.disposed) return;
                // initDone is set only after the list is created, so a failed initialisation is
                // retried on the next refresh.
                try { CheckInit(); }
                catch (Exception ex)
                { TraceLogger.WriteLine("Could not initialise USBi Client {0}", ex.ToString()); return; }
                // Find all available boards
                List<string> ctrlIds = new List<string>();

                for (int i = 0; i < attachedBoards.Count; i++)
                {
                    USBDevice device = attachedBoards[i] as CyUSBDevice;
                    if (device != null && device.VendorID == idVendor && device.ProductID == idProduct)
                        ctrlIds.Add(device.Path);
                }
                // Detach all controllers that do not have an available board
                List<IController> detached = this.ControllerList.Where(ctrl => !ctrlIds.Contains(ctrl.HardwareId) ||
                    ctrl.AttachmentState == ControllerAttachmentState.Detached).ToList();
                // A controller is dropped when its path is missing from this scan or it already
                // reports Detached, for example after being disposed.
                foreach (var t in detached)
                    base.Detach(t);

                detached = null; // Cleanup

                // Find all new controllers and attach them
                for (int i = 0; i < this.attachedBoards.Count; i++)
                {
                    CyUSBDevice board = this.attachedBoards[i] as CyUSBDevice;
                    if (board != null && board.VendorID == idVendor && board.ProductID == idProduct)
                        if (!ControllerList.Any(ctrl => ctrl.HardwareId == board.Path))
                        {
                            // Boards whose path already has a controller are skipped; a failing
                            // constructor, such as for an unknown component, is logged so the
                            // remaining boards are still attached.
                            try { base.Attach(new UsbiController(board, ProtocolHandlerBroker)); }
                            catch (Exception ex)
                            {
                                TraceLogger.WriteLine("Failed to create Usbi controller on refresh:\r\n" + ex.ToString());
                            }

                        }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true); GC.SuppressFinalize(this);
        }

        private void CheckInit()
        {
            if (!initDone)
            {
                attachmentHandler = new App_PnP_Callback(HandlerDeviceStateChanged);
                attachedBoards = new USBDeviceList(CyConst.DEVICES_CYUSB, attachmentHandler);
                initDone = true;
            }
        }
        private void Dispose(bool disposing)
        {
            try
            {
                lock (this.SyncObj)
                {
                    if (disposing && !disposed)
                    {
                        if (this.attachedBoards != null) this.attachedBoards.Dispose();
                        // The loop runs once per controller counted at the start, detaching the
                        // current first entry on each pass.
                        int count = ControllerList.Count();
                        for (int i = 0; i < count; i++)
                            Detach(ControllerList.First());
                    }
                }
            }
            finally
            {
                // Set in finally so DoRefresh returns early afterwards even if disposing the list
                // threw.
                attachedBoards = null;
                disposed = true;
            }
        }
        private void HandlerDeviceStateChanged(IntPtr pnpEvent, IntPtr hRemovedDevice)
        {
            // Removal is matched by the removed device handle and arrival rescans via Add; either
            // way the full refresh then reconciles the controllers.
            if (pnpEvent.Equals(CyConst.DBT_DEVICEREMOVECOMPLETE))
                attachedBoards.Remove(hRemovedDevice);
            if (pnpEvent.Equals(CyConst.DBT_DEVICEARRIVAL))
                attachedBoards.Add();
            DoRefresh();
        }

        #region Member Variables
        private bool initDone;
        private bool disposed;
        private App_PnP_Callback attachmentHandler;
        private USBDeviceList attachedBoards;
        /// <summary>
        /// Only devices matching both IDs are treated as USBi boards.
        /// </summary>
        private readonly int idVendor = 0x0456;
        private readonly int idProduct = 0x7031;

        #endregion

    }
}

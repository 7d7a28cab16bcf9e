/*
 * Keeps the controller list in step with the SDP boards that the SDP manager reports. Construction
 * points the system-info builder at the component repository and subscribes to the manager's
 * device-state event, and each such event runs a refresh. DoRefresh first detaches controllers
 * whose hardware id is no longer listed, then attaches a new CsaController for each board not yet
 * known. Dispose removes the subscription.
 */
using System;
using System.Linq;

using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;

using sdpApi1;

namespace DortaTor.Csa.Hardware.SdpSupport
{
    /// <summary>
    /// <see cref="Interfaces.IControllerFinder"/> for SDP controllers attached by USB: the boards
    /// that the SDP manager lists, refreshed whenever one connects or disconnects.
    /// </summary>
    public sealed class CsaControllerFinder : ControllerFinderBase, IDisposable
    {
        public CsaControllerFinder(IEvalComponentRepository repo, ITransactionBroker handlerBroker)
            : base(repo, handlerBroker)
        {
            SdpSystemInfoBuilder.SetComponentRepo(repo);
            // The event is static, so this subscription keeps the finder reachable until Dispose
            // removes it.
            SdpManager.DeviceStateChanged += this.HandleDeviceStateChanged;
        }

        public void Dispose()
        {
            SdpManager.DeviceStateChanged -= this.HandleDeviceStateChanged;
        }

        protected override void DoRefresh()
        {
            lock (this.SyncObj)
            {
                SdpManager.refreshDevices();
                var boards = SdpManager.DeviceList.OfType<SdpBase>().ToList();
                var paths = boards.Select(b => b.DeviceInstancePath).ToList();

                // A controller is gone when its hardware id, the device instance path its
                // constructor took from the board, is no longer listed; CsaController.Detach
                // raises its own detached event before the finder detaches it.
                foreach (var gone in this.ControllerList.Where(c => !paths.Contains(c.HardwareId)).ToList())
                {
                    (gone as CsaController)?.Detach();
                    this.Detach(gone);
                }

                foreach (var board in boards)
                {
                    Interfaces.IController known;
                    // A board already known by its path is skipped, so a refresh never builds a
                    // second controller for it.
                    if (this.TryLookupController(board.DeviceInstancePath, out known))
                        continue;

                    try
                    {
                        this.Attach(new CsaController(board, this.ProtocolHandlerBroker));
                    }
                    catch (Exception ex)
                    {
                        // A board that fails to build is logged and skipped; the others still attach.
                        TraceLogger.WriteLine("Failed to create SDP controller on refresh:\r\n" + ex);
                    }
                }
            }
        }

        private void HandleDeviceStateChanged(sdpApi1.CsaController source, CsaDevEvt eventType)
        {
            // Every device event runs a full refresh; its source and type are not looked at.
            this.Refresh();
        }
    }
}

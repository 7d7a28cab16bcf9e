/*
 * Defines the state and mode enums used by JESD204 link, trigger, capture and PRBS control. It
 * also declares the receive and transmit subsystem contracts. Both contracts share link/lane
 * setup, JESD204 parameter handling, clock and PLL selection and memory access. Receive adds
 * capture control, and transmit adds playback setup, memory priority, triggers and PRBS selection.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    using DortaTor.IXNEBEX.HostController;
    using DortaTor.IXNEBEX.EEPromDevice;
    using DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration;

    /// <summary>
    /// The link controllers in this document return only High, Low or Toggling from their status
    /// bits, never Unknown.
    /// </summary>
    public enum SyncState { High, Low, Toggling, Unknown }
    /// <summary>
    /// Low comes first here but second in SyncState, so the two enums' numeric values do not line
    /// up and must not be cast into each other.
    /// </summary>
    public enum TriggerInStatus { Low, High, Toggling, Unknown }
    public enum TriggerOutMode { None, Sob };
    public enum TriggerInMode { None, Level };
    public enum TriggerInPolarity { Low, High };
    public enum CaptureState { Done, InProgress }
    /// <summary>
    /// SOB and SOBDelayed are start-of-buffer capture modes, as opposed to Immediate.
    /// </summary>
    public enum CaptureMode { Immediate, SOB, SOBDelayed };
    public enum PRBSMode { Off, PRBS7, PRBS15, PRBS23, PRBS31 }

    /// <summary>
    /// The receive subsystem combines link/lane configuration and clocking with capture into board
    /// memory. SetupCapture takes a start address and a sample count, and ReadCapture and
    /// ReadMemory take a byte count.
    /// </summary>
    public interface IRxSubSystemController : IController
    {
        /// <summary>
        /// Takes the link count together with the JESD204 parameters to apply.
        /// </summary>
        void Configure(int numLinks, Jesd204Params jesdParams);
        void ConfigureClocks(int refClockNum, SerDesController.PllSelect pllType);
        void AutoSelectPll(bool forceReset);

        List<IJesd204LinkController> Links { get; }
        List<IJesd204LaneController> Lanes { get; }

        void SetJesd204Params(Jesd204Params jesd204Params);
        Jesd204Params GetJesd204Params();
        void Enable(bool enable);

        double LineRate { get; }
        int RefClockNum { get; }
        PllController ActivePll { get; }
        IPllSubSystemController PllSubSystem { get; }
        RxSerDesController RxSerDesController { get; }
        RxSignalLocationMapController SignalLocationMapController { get; }
        RxJesd204ModeController RxJesd204ModeController { get; }
        Jesd204ParamsController Jesd204ParamsController { get; }

        bool EnableRx { get; set; }
        int DdrSelect { get; set; }
        void SetupCapture(uint address, uint numSamples);
        void StartCapture(CaptureMode captureMode);
        void StopCapture();
        CaptureState CaptureStatus { get; }
        byte[] ReadCapture(uint address, uint numBytes);
        void WriteMemory(uint address, byte[] data);
        byte[] ReadMemory(uint address, uint numBytes);
    }

    /// <summary>
    /// The transmit subsystem mirrors the receive contract for configuration and clocking, and adds
    /// memory writes, playback setup and trigger control.
    /// </summary>
    public interface ITxSubSystemController : IController
    {
        void Configure(int numLinks, Jesd204Params jesdParams);
        void ConfigureClocks(int refClockNum, SerDesController.PllSelect pllType);
        void AutoSelectPll(bool forceReset);

        List<IJesd204LinkController> Links { get; }
        List<IJesd204LaneController> Lanes { get; }

        void SetJesd204Params(Jesd204Params jesd204Params);
        Jesd204Params GetJesd204Params();
        void Enable(bool enable);

        double LineRate { get; }
        int RefClockNum { get; }

        void WriteMemory(uint address, byte[] data);
        /// <summary>
        /// This overload also reports progress through a BackgroundWorker, starting from startPct
        /// and scaled by overallProcessPct.
        /// </summary>
        void WriteMemory(uint address, byte[] data, BackgroundWorker bgWorker, int startPct, double overallProcessPct);
        byte[] ReadMemory(uint address, uint numBytes);
        MemoryPriority MemoryPriority { get; set; }
        void SetupVectorToPlay(uint address, uint numBytes);

        PllController ActivePll { get; }
        IPllSubSystemController PllSubSystem { get; }
        TxSerDesController TxSerDesController { get; }
        TxSignalLocationMapController SignalLocationMapController { get; }
        TxJesd204ModeController TxJesd204ModeController { get; }
        Jesd204ParamsController Jesd204ParamsController { get; }
        TxJesd204TriggerController TxJesd204TriggerController { get; }

        void DownloadData(uint address, byte[] data);

        int DdrSelect { get; set; }
        /// <summary>
        /// Playback address and length are ulong here, while SetupVectorToPlay takes uint address
        /// and byte count.
        /// </summary>
        ulong PlayStartAddress { get; set; }
        ulong PlayLength { get; set; }
        bool EnableTx { get; set; }
        PRBSMode PRBSMode { get; set; }
    }
}

using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public enum CaptureState
    {
        Done,
        InProgress
    }

    public enum CaptureMode
    {
        Immediate,
        /// <summary>
        /// Starts capturing on a start-of-buffer event instead of right away.
        /// </summary>
        SOB,
        SOBDelayed
    }

    /// <summary>
    /// Receive counterpart of ITxSubSystemController; it captures into memory instead of playing
    /// from it.
    /// </summary>
    public interface IRxSubSystemController : IController
    {
        void Configure(int numLinks, Jesd204Params jesdParams);
        /// <summary>
        /// Configures the PLL clock number and the PLL type.
        /// </summary>
        /// <param name="refClockNum">refclock 0..3</param>
        /// <param name="pllType">type of PLL to use.</param>
        void ConfigureClocks(int refClockNum, SerDesController.PllSelect pllType);

        /// <summary>
        /// Auto selects the appropriate PLL for the bit and reference clocks, reset the PLL, 
        /// and reset the SerDes. If the required PLL is already selected, selected for rx, 
        /// already locked and forceReset is false, then do not reset the PLL or SerDes.
        /// </summary>
        /// <param name="forceReset">reset the pll and serdes anyway.</param>
        void AutoSelectPll(bool forceReset);

        List<IJesd204LinkController> Links { get; }
        List<IJesd204LaneController> Lanes { get; }
        void SetJesd204Params(Jesd204Params jesd204Params);
        Jesd204Params GetJesd204Params();
        /// <summary>
        /// Enables disables all links.
        /// </summary>
        /// <param name="enable"></param>
        void Enable(bool enable);
        double LineRate { get; }
        int RefClockNum { get; }
        // Rx specific properties
        PllController ActivePll { get; }
        IPllSubSystemController PllSubSystem { get; }
        RxSerDesController RxSerDesController { get; }
        RxSignalLocationMapController SignalLocationMapController { get; }
        RxJesd204ModeController RxJesd204ModeController { get; }
        Jesd204ParamsController Jesd204ParamsController { get; }

        bool EnableRx { get; set; }
        /// <summary>
        /// 0 selects the first DDR memory and any other value selects the second, as on the
        /// transmit side.
        /// </summary>
        int DdrSelect { get; set; }

        /// <summary>
        /// Configure time domain capture.
        /// </summary>
        /// <param name="address">starting memory address to store data.</param>
        /// <param name="numSamples">number of I/Q samples to capture.</param>
        void SetupCapture(uint address, uint numSamples);

        /// <summary>
        /// Start capturing using <see cref="SetupCapture(uint, uint)"/> configured memory location and length.
        /// Use <see cref="CaptureStatus"/> to poll for completion.
        /// </summary>
        /// <param name="captureMode"></param>
        void StartCapture(CaptureMode captureMode);

        /// <summary>
        /// Stop last <see cref="StartCapture(CaptureMode)"/> session.
        /// </summary>
        void StopCapture();

        /// <summary>
        /// Polls to determin if capture has completed.
        /// </summary>
        CaptureState CaptureStatus { get; }
        /// <summary>
        /// Reads data that a capture has already stored in memory.
        /// </summary>
        byte[] ReadCapture(uint address, uint numBytes);
        void WriteMemory(uint address, byte[] data);
        byte[] ReadMemory(uint address, uint numBytes);
    }
}

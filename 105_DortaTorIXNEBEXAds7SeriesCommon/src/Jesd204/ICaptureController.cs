/*
 * Capture contract with setup, start and stop calls, a CaptureStatus, and ReadCapture returning
 * raw bytes. SetupCapture counts samples while ReadCapture counts bytes, so callers convert
 * between the two. ControllerDirection names the Tx and Rx sides.
 */
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public enum ControllerDirection
    {
        Tx,
        Rx
    }

    public interface ICaptureController
    {
        /// <summary>
        /// State of the data capture into memory
        /// </summary>
        CaptureState CaptureStatus { get; }


        byte[] ReadCapture(uint address, uint numBytes);

        void SetupCapture(uint address, uint numSamples);

        void StartCapture(CaptureMode captureMode);

        void StopCapture();
    }
}

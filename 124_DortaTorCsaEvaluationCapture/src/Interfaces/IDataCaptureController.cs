using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using System;

namespace DortaTor.Csa.Evaluation.Capture.Interfaces
{
    /// <summary>
    /// Interface for a data capture controller
    /// </summary>
    public interface IDataCaptureController : IDeviceController
    {
        /// <summary>
        /// Gets or sets the parent <c>IDataCaptureDevice</c>
        /// </summary>
        IDataCaptureDevice Parent { get; }

        /// <summary>
        /// Gets the capture status event
        /// </summary>
        event EventHandler<DataCaptureEventArgs> CaptureStatusChanged;

        /// <summary>
        /// Gets the status of the capture controller
        /// </summary>
        CaptureStatus Status { get; }

        /// <summary>
        /// Gets a value indicating if the capture controller supports streaming mode
        /// </summary>
        bool CanStream { get; }

        /// <summary>
        /// Gets or sets the custom raw stream processor
        /// </summary>
        IByteProcessor RawStreamProcessor { get; set; }

        /// <summary>
        /// Starts the data capture device in default mode (does not support identification)
        /// </summary>
        [Obsolete("Use string StartCapture(string) instead!")]
        void StartCapture();

        /// <summary>
        /// Starts the data capture device in default mode
        /// </summary>
        /// <returns>The persistent tag associated with this capture request, if not specified one is automatically generated.</returns>
        string StartCapture(string tag);

        /// <summary>
        /// Stops the data capture device (does not support identification)
        /// </summary>
        [Obsolete("Use string StopCapture(string) instead!")]
        void StopCapture();

        /// <summary>
        /// Stops the data capture device
        /// </summary>
        void StopCapture(string tag);

        /// <summary>
        /// Captures data from the data capture device immediately (does not support identification)
        /// </summary>
        [Obsolete("Use string CaptureImmediate(string) instead")]
        void CaptureImmediate();

        /// <summary>
        /// Captures data from the data capture device immediately
        /// </summary>
        /// <returns>The persistent tag associated with this capture request, if not specified one is automatically generated.</returns>
        string CaptureImmediate(string tag);

        /// <summary>
        /// Captures data from the data capture device and blocks until
        /// captured data is returned and update dependencies are processed
        /// (or the specified timeout in seconds is hit). Returns true if data was 
        /// captured successfully and updating dependencies has completed.
        /// (does not support identification)
        /// </summary>
        [Obsolete("Use string WaitOnCapture(string) instead!")]
        bool WaitOnCapture(int waitTimeout);

        /// <summary>
        /// Captures data from the data capture device and blocks until
        /// captured data is returned and update dependencies are processed
        /// (or the specified timeout in seconds is hit). Returns true if data was 
        /// captured successfully and updating dependencies has completed.
        /// </summary>
        bool WaitOnCapture(int waitTimeout, string tag);
    }
}

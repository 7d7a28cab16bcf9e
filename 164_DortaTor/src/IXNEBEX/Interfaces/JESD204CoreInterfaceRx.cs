namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Receive side of the core: SetupCapture sets address and length, StartCapture runs it, and
    /// CaptureStatus reports Done before ReadCapture is used.
    /// </summary>
    public abstract class JESD204CoreInterfaceRx : JESD204CoreInterface
    {
        #region Types

        /// <summary>
        /// Capture modes.
        /// </summary>
        public enum CaptureMode { Immediate, SOB, SOBDelayed };

        /// <summary>
        /// Capture state.
        /// </summary>
        public enum CaptureState { Done, InProgress };

        #endregion // Types

        /// <summary>
        /// Gets or set the boolean to put the interface into subclass 2 mode
        /// and source sync from the controlling framer.
        /// </summary>
        public abstract bool EnableSyncSourcing { get; set; }

        /// <summary>
        /// Sets the capture with the input parameters. If the hardware has no memory, no action happens.
        /// </summary>
        /// <param name="address">The address to start the capture at.</param>
        /// <param name="numSamples">The number of samples to capture.</param>
        public abstract void SetupCapture(uint address, uint numSamples);

        /// <summary>
        /// Causes the FPGA to start a capture load.
        /// </summary>
        public abstract void StartCapture(CaptureMode captureMode);

        /// <summary>
        /// Causes the FPGA to start stop the capture.
        /// </summary>
        public abstract void StopCapture();

        /// <summary>
        /// Gets the current capture state.
        /// </summary>
        public abstract CaptureState CaptureStatus { get; }

        /// <summary>
        /// Reads data from the ADC, seperated by interface links.
        /// If hardware has no memory, null data is returned.
        /// </summary>
        /// <param name="address">The location in memory to start reading from.</param>
        /// <param name="numSamples">The number of samples to read.</param>
        /// <param name="msTimeout">The timeout for the read in milliseconds. Will attempt to read 5 more status cycles if timeout.</param>
        /// <returns>Returns a boolean indicating whether the read was successful. Possible causes of failure include a timeout, or
        /// memory is not set up correctly or not available.</returns>
        public abstract bool ReadCapture(uint address, uint numSamples, uint msTimeout, out ushort[][] capDataLink1);
    }
}

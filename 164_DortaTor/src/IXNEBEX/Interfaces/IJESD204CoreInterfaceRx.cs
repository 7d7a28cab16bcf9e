namespace DortaTor.IXNEBEX.Interfaces
{          
    /// <summary>
    /// Syncb bit values in the SyncState enum
    /// </summary>
    public enum SyncState
    {
        /// <summary>
        /// Syncb held high.
        /// </summary>
        High,
        /// <summary>
        /// Syncb held low.
        /// </summary>
        Low,
        /// <summary>
        /// Syncb changing, so the link is not settled.
        /// </summary>
        Toggling,
        Unknown,
        InputsHigh = High,
        InputsLow = Low,
        Inputs10 = Toggling,
        NoSignal,
        NotEnabled
    }
    
    /// <summary>
    /// When a capture begins: at once, at start of buffer, or at start of buffer after a delay.
    /// </summary>
    public enum CaptureMode
    {
        Immediate,
        SOB,
        SOBDelayed,
        Trigger,
        StopWhenMemFull
    }

    /// <summary>
    /// Poll CaptureStatus until Done before reading captured data.
    /// </summary>
    public enum CaptureState
    {
        Done,
        InProgress,
        Running = InProgress,
        Stopped = Done
    }

    /// <summary>
    /// Which of the two DDR memories the interface uses.
    /// </summary>
    public enum DDRMemorySelect
    {
        DDR1,
        DDR2
    }
    

    /// <summary>
    /// JESD204 Core interface controls that specifically apply to an link interface that is a Receiver
    /// </summary>
    public interface IJESD204CoreInterfaceRx : IJESD204CoreInterface
    {      
        /// <summary>
        /// If true, the internal sync logic is enabled and sync signals ignored.  Useful for data reference designs.
        /// </summary>
        bool EnableSyncSourcing { get; set; }

        /// <summary>
        /// Done or InProgress state of the capture set up by SetupCapture.
        /// </summary>
        CaptureState CaptureStatus { get; }

        /// <summary>
        /// Capture target address and sample count; call before StartCapture.
        /// </summary>
        void SetupCapture(uint address, uint numSamples);

        /// <summary>
        /// Starts the capture prepared by SetupCapture in the given mode.
        /// </summary>
        void StartCapture(CaptureMode captureMode);

        /// <summary>
        /// Ends a capture that is still in progress.
        /// </summary>
        void StopCapture();

        /// <summary>
        /// Reads the captured samples and returns the data in channel data link 1
        /// </summary>
        bool ReadCapture(uint address, uint numSamples, uint msTimeout, out ushort[][] capDataLink1);

    }
}

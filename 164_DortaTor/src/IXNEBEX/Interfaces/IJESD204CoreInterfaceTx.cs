using DortaTor.Vector.Common.VectorChunker;
using System.ComponentModel;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Enumeration for the memory priority resource.  (1) is for FMC to main, (0) is for host to main
    /// </summary>
    public enum MemoryPriority
    {
        /// <summary>
        /// Value 0, host to main memory, as the enum summary states.
        /// </summary>
        HOST,
        /// <summary>
        /// Value 1, FMC to main memory.
        /// </summary>
        FMC,
        /// <summary>
        /// The ADS7 series' further priorities, with the values of its own MemoryPriority.
        /// </summary>
        Playback,
        Capture,
        High,
        Latency,
        Default
    }

    /// <summary>
    /// Defines the triggering for playbacks
    /// </summary>
    public enum TriggerOutMode
    {
        /// <summary>
        /// No trigger output.
        /// </summary>
        None,
        /// <summary>
        /// Trigger output at start of buffer.
        /// </summary>
        Sob,
        Pulse,
        Periodic
    }

    /// <summary>
    /// Enumeration for the different types of trigger inputs supported.
    /// </summary>
    public enum TriggerInMode
    {
        /// <summary>
        /// Trigger input ignored.
        /// </summary>
        None,
        /// <summary>
        /// Trigger input is level sensitive, using TriggerInPolarity.
        /// </summary>
        Level,
        Continuous,
        OneShot
    }

    /// <summary>
    /// Enumeration for the polarity of the triger signal
    /// </summary>
    public enum TriggerInPolarity
    {
        Low,
        High,
        Positive = High,
        Negative = Low
    }

    /// <summary>
    /// Enumeration for the trigger input status, as defined by the TriggerOut enum
    /// </summary>
    public enum TriggerInStatus
    {
        /// <summary>
        /// Trigger input held low.
        /// </summary>
        Low,
        /// <summary>
        /// Trigger input held high.
        /// </summary>
        High,
        /// <summary>
        /// Trigger input changing between levels.
        /// </summary>
        Toggling,
        /// <summary>
        /// Trigger input level cannot be determined.
        /// </summary>
        Unknown,
        Lo = Low,
        Hi = High,
        Stable,
        Uknown = Unknown
    }



    /// <summary>
    /// Test pattern selection; Off sends normal data, the others a pseudo-random sequence of the
    /// named order.
    /// </summary>
    public enum PRBSMode
    {
        /// <summary>
        /// Normal data, no test sequence.
        /// </summary>
        Off,
        /// <summary>
        /// Seven-stage pseudo-random sequence.
        /// </summary>
        PRBS7,
        /// <summary>
        /// Fifteen-stage pseudo-random sequence.
        /// </summary>
        PRBS15,
        /// <summary>
        /// Twenty-three-stage pseudo-random sequence.
        /// </summary>
        PRBS23,
        /// <summary>
        /// Thirty-one-stage pseudo-random sequence.
        /// </summary>
        PRBS31,
        PRBS_OFF = Off
    }


    /// <summary>
    /// JESD204 Core interface controls for Tx Interfaces
    /// </summary>
    public interface IJESD204CoreInterfaceTx : IJESD204CoreInterface
    {
        /// <summary>
        /// Chooses which resource, main DDR or FMC-attached DDR for bandwidth requests
        /// </summary>
        MemoryPriority MemoryPriority { get; set; }

        /// <summary>
        /// In order to properly download complex vector with 14-bit data onto a Txes with
        /// 16-bit data path (AD9144, AD9152 for instance), samples need to misalignment.
        /// 
        /// A value of 16 means that each sample is placed on 16-bit boundary (same as 
        /// samples are on a Tx).  A value of 14 means each sample is placed on a 14-bit 
        /// boundary (which is not available on a Tx data path.  This forces each signal
        /// to the next boundary (i.e. sample[0] stays in bit 0, sample[1] goes into bit 
        /// 16 is now split with bit 30/31 in sample[0], and bits 0-1 on sample[1], etc.)
        /// </summary>
        int VectorSampleResolution { get; set; }

        /// <summary>
        /// The number of MFRAMES per sync pulse.
        /// </summary>
        int MFRAMES { get; set; }

        /// <summary>
        /// If set to true, when a new vector is downloaded, a DMA transaction is also
        /// setup to occur on the next sync pulse.  If set to false, improved DMA
        /// performance is possible by calling the setup method after the data
        /// is downloaded.
        /// </summary>
        bool SetupDmaOnDownloadVector { get; set; }

        /// <summary>
        /// Defines the output mode for the Trigger output on the IXNEBEX
        /// </summary>
        TriggerOutMode TriggerOutMode { get; set; }



        /// <summary>
        /// Defines the triggering input mode for the IXNEBEX
        /// </summary>
        TriggerInMode TriggerInMode { get; set; }

        /// <summary>
        /// Defines the triggering input's polarity if TriggerInMode equals Level
        /// </summary>
        TriggerInPolarity TriggerInPolarity { get; set; }

        /// <summary>
        /// Defines the triggering input status
        /// </summary>
        TriggerInStatus TriggerInStatus { get; }

        /// <summary>
        /// Defines the status of the IXNEBEX getting the trigger input
        /// </summary>
        bool TriggerInIsTriggered { get; }

        /// <summary>
        /// Downloads the vector based on the JESD204 framework in the IXNEBEX FW.
        /// If bgw is null, this method will block until the vector is downloaded, otherwise it will return immediately.
        /// If the bgw is not null, DownloadVectorAsync will be called, which can raise events which can be passed onto
        /// listeners of this interface to keep track of the asynchronous process.
        /// </summary>
        void DownloadVector(IVectorChunker[] dataVectorsLink1, BackgroundWorker bgw = null, int startPct = 0, double overallProcessPct = 0, uint address = 0);

        /// <summary>
        /// Downloads the vector based on the JESD204 framework in the IXNEBEX FW
        /// </summary>
        void DownloadVector(IVectorChunker[] dataVectorsLink1, IVectorChunker[] dataVectorsLink2, BackgroundWorker bgw, int startPct, double overallProcessPct, uint address = 0);

        //
        // Validation methods
        //

        /// <summary>
        /// Validates a vector, determining if the vector will be valid for the current state of the
        /// IJESD204CoreInterfaceTx state
        /// </summary>
        bool VectorIsValid<T>(T[][] vector, out string msg);

        /// <summary>
        /// Validates a vector given a set of JESD204 sample
        /// </summary>
        /// <param name="m">M</param>
        /// <param name="l">L</param>
        /// <param name="s">S</param>
        /// <param name="f">F</param>
        /// <param name="np">Np</param>
        /// <param name="vector">Sample vector</param>
        /// <returns>True if the vector is valid for the JESD params provided, False if not</returns>
        bool VectorIsValid<T>(int m, int l, int s, int f, int np, T[][] vector, out string msg);

        //
        // Helper methods
        //       

        /// <summary>
        /// Determines if the vector needs extra padding or extra vectors to be downloaded.  This is needed if the vector is misaligned.
        /// </summary>
        void GetVectorSamplesPerDac(out int sampleMultiple, out int minSamples);

        /// <summary>
        /// Determines if the vector needs extra padding or extra vectors to be downloaded.  This is needed if the vector is misaligned.
        /// </summary>
        /// <param name="m">M</param>
        /// <param name="l">L</param>
        /// <param name="s">S</param>
        /// <param name="f">F</param>        
        /// <param name="np">Np</param>
        void GetVectorSamplesPerDac(int m, int l, int s, int f, int np, out int sampleMultiple, out int minSamples);
    }
}

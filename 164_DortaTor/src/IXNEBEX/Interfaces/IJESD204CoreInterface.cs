namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Defines controls needed to create a JESD204 interface (Framer, Deframer, Encoder/Decoder)
    /// </summary>
    public interface IJESD204CoreInterface
    {
        /// <summary>
        /// The number of framers for this interface
        /// </summary>
        int FramerCount { get; set; }

        /// <summary>
        /// The framers, as defined by the frame counter/total number of framers
        /// </summary>
        IJESD204CoreFramer[] Framers { get; }

        /// <summary>
        /// Number of lanes supported by this implementation
        /// </summary>
        int LaneCount { get; }

        /// <summary>
        /// Collection of lane wrappers used for inversion and assigning to ports.
        /// </summary>
        IJESD204CoreLane[] Lanes { get; }

        /// <summary>
        /// Resets the logic responsible for this interface
        /// </summary>
        void Reset();


        /// <summary>
        /// Selected DDR memory interface
        /// </summary>
        DDRMemorySelect DDRMemory { get; set; }

        /// <summary>
        /// Assigns a named signal to an LA port location; GetSignalLAPort reads the assignment
        /// back.
        /// </summary>
        void SetSignalLAPort(string signal, int location);
        int GetSignalLAPort(string signal);
        /// <summary>
        /// Whether this interface sources SYSREF itself.
        /// </summary>
        bool EnableSysRefSourcing { get; set; }

        /// <summary>
        /// The MGT must have a consistent clock, so this forces a resynchronization of the clocks
        /// </summary>
        /// <param name="forceReset">If set, a reset of the core is performed first</param>
        bool SyncClocks(bool forceReset);

        /// <summary>
        /// A string of all controls and their values
        /// </summary>
        string GetStatus();

        /// <summary>
        /// Enables or disables the interface.
        /// </summary>
        bool Enable { get; set; }


        //
        // Common properties for a JESD204 interface
        //

        /// <summary>
        /// L is the number of lanes per converter device
        /// </summary>
        int L { get; set; }

        /// <summary>
        /// F is the number of octets per frame
        /// </summary>
        int F { get; set; }

        /// <summary>
        /// K is the number of frames per multiframe - controls multiframe length where number of octets per multiframe = F x K
        /// </summary>
        int K { get; set; }

        /// <summary>
        /// N is the converter resolution
        /// </summary>
        int N { get; set; }

        /// <summary>
        /// Total number of bits per sample <= 32 without HD, <= 64 with HD
        /// </summary>
        int Np { get; set; }

        /// <summary>
        /// M is the number of converters per device
        /// </summary>
        int M { get; set; }

        /// <summary>
        /// Samples per converter per frame
        /// </summary>
        int S { get; set; }

        /// <summary>
        /// Control bit field for HD signaling
        /// </summary>
        bool HD { get; set; }
 
        /// <summary>
        /// Control bit field for scrambling
        /// </summary>
       bool Scrambling { get; set; }
 
        /// <summary>
        /// CF defines the number of control words per frame per lane - currently supporting CF = 0
        /// </summary>
        int CF { get; set; }

        /// <summary>
        /// critical parameter
        /// </summary>
        int CS { get; set; }

        /// <summary>
        /// The raw serial line rate of the interface
        /// </summary>
        double LineRate { get; }

        /// <summary>
        /// Support for the three defined subclasses
        /// </summary>
        SubclassMode Subclass { get; set; }


    }
}

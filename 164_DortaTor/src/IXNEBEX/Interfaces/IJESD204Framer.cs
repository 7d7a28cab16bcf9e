namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Which revision of the JESD204 framing rules the framer follows.
    /// </summary>
    public enum JESD204Revision
    {
        /// <summary>
        /// Oldest framing, still used by some device datasheets.
        /// </summary>
        PreA, // Subclass 0 vector features - Old method - DDS/DAC/ADC datasheets reference this still
        A,    // Subclass 0 vector features - interpretation of JESD-204A
        B     // Subclass 0/1 vector features - interpreration of JESD204B
    }
    
    /// <summary>
    /// JESD204 subclass; the values follow the standard's numbering 0 to 2.
    /// </summary>
    public enum SubclassMode
    {
        Subclass0,
        Subclass1,
        Subclass2,
        Zero = Subclass0,
        One = Subclass1,
        Two = Subclass2,
        SUBCLASS_1 = Subclass1
    }

    /// <summary>
    /// Defines a framer that can be downloaded to a converter device over a JESD204 link based on properties defined by the
    /// JESD204 standard.
    /// </summary>
    public interface IJESD204Framer
    {
        /// <summary>
        /// Framing revision; it decides which subclass features apply.
        /// </summary>
        JESD204Revision JESD204Revision { get; set; }
        /// <summary>
        /// Subclass of the link; subclass 1 features need revision B.
        /// </summary>
        SubclassMode Subclass { get; set; }

        /// <summary>
        /// L is the number of lanes per converter device
        /// </summary>
        uint L { get; set; }

        /// <summary>
        /// F is the number of octets per frame
        /// </summary>
        uint F { get; set; }

        /// <summary>
        /// K is the number of frames per multiframe - controls multiframe length where number of octets per multiframe = F x K. K must be in the
        /// range 1 to 256, & must result in a multiframe period that is a multiple of 6 µsec.
        /// </summary>
        uint K { get; set; }

        /// <summary>
        /// N is the converter resolution
        /// </summary>
        uint N { get; set; }

        /// <summary>
        /// Total number of bits per sample <= 32 without HD, <= 64 with HD
        /// </summary>
        uint Np { get; set; }

        /// <summary>
        /// M is the number of converters per device
        /// </summary>
        uint M { get; set; }

        /// <summary>
        /// Samples per converter per frame
        /// </summary>
        uint S { get; set; }

        /// <summary>
        /// Control bit field for HD signaling
        /// </summary>
        bool HD { get; set; }

        /// <summary>
        /// Control bit field for scrambling
        /// </summary>
        bool Scrambling { get; set; }

        /// <summary>
        /// The line rate that the serializer for this deframer is configured to
        /// </summary>
        double LineRate { get; }

        /// <summary>
        /// Framer currently being set for downloads
        /// </summary>
        int FramerIndex { get; }

        /// <summary>
        /// Starts a download without waiting; one array per converter channel.
        /// </summary>
        void DownloadDataAsync(ushort[][] dataVectors);
    }
}

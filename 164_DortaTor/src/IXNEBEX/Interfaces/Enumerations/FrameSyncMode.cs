namespace DortaTor.IXNEBEX.Interfaces.Enumerations
{
    /// <summary>
    /// Defines the Frame Sync Mode Method
    /// </summary>
    public enum FrameSyncMode
    {
        /// <summary>
        /// No frame sync signaling.
        /// </summary>
        None = 0,
        /// <summary>
        /// The DCI_n values number the dividers 1 to 6, for n of 2 to 64.
        /// </summary>
        DCI_2 = 1,
        DCI_4 = 2,
        DCI_8 = 3,
        DCI_16 = 4,
        DCI_32 = 5,
        DCI_64 = 6,
        /// <summary>
        /// Frame sync turned off, value 7.
        /// </summary>
        Off = 7,
        /// <summary>
        /// The SDP-H1's names for its frame sync register values 0 to 2: off, frame sync, sample sync.
        /// </summary>
        Disabled = 0,
        Frame_Sync = 1,
        Sample_Sync = 2,
    }
}

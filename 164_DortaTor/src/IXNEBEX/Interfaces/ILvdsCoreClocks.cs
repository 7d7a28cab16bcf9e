namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Defines interface to be able to monitor clocks from an LVDS core
    /// </summary>
    public interface ILvdsCoreClocks
    {
        /// <summary>
        /// The clock frequency detected on the data return clock of the LVDS
        /// interface selected.
        /// </summary>
        double DataClockFrequency { get; }
        
        /// <summary>
        /// Indicates if the clock is detected or not
        /// </summary>
        bool DataClockDetected { get; }
    }
}

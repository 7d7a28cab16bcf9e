using DortaTor.IXNEBEX.EEPromDevice;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    /// <summary>
    /// Selects whether host or FMC side has priority for board memory.
    /// </summary>
    public enum MemoryPriority:int { HOST, FMC}
    public enum DataAlignmentE : int
    {
        MSB_Aligned = 0,
        LSB_Aligned = 1
    }
}

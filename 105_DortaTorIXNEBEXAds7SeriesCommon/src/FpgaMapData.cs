
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    /// <summary>
    /// Selects whether host or FMC side has priority for board memory.
    /// The newer controllers name the priorities by use: Playback, Capture, High (Tx reset), and the fixed answers
    /// of the ADS8 (Latency) and KCU105 (Default) memory interfaces.
    /// </summary>
    public enum MemoryPriority:int { HOST, FMC, Playback, Capture, High, Latency, Default }
    public enum DataAlignmentE : int
    {
        MSB_Aligned = 0,
        LSB_Aligned = 1
    }
}

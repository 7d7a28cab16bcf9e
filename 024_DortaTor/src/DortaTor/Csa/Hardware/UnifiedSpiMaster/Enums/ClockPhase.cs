namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums
{
    /// <summary>
    /// Determines at which SCK clock edge the MOSI and MISO are sampled.
    /// </summary>
    public enum ClockPhase
    {
        /// <summary>
        /// Data must be sampled on the leading edge of SCK.
        /// </summary>
        LeadingEdge = 0,

        /// <summary>
        /// Data must be sampled on the trailing edge of SCK.
        /// </summary>
        TrailingEdge = 1
    }
}

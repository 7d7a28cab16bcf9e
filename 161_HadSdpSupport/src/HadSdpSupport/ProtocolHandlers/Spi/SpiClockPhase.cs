using System.Reflection;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// Specifies the SPI clock phase.
    /// </summary>
    [ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public enum SpiClockPhase
    {
        /// <summary>
        /// Indicates that incoming data is valid on the leading edge of the clock.
        /// </summary>
        LeadingEdge = 0,
        /// <summary>
        /// Indicates that incoming data is valid on the trailing edge of the clock.
        /// </summary>
        TrailingEdge = 32
    }
}

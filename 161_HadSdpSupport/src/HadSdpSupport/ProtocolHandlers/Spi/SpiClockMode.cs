using System.Reflection;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// Specifies the SPI clock mode.
    /// </summary>
    [ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public enum SpiClockMode
    {
        /// <summary>
        /// Indicates that the SPI clock is continuous.
        /// </summary>
        Continuous = 0,
        /// <summary>
        /// Indicates that the SPI clock is done in bursts.
        /// </summary>
        Burst = 64
    }
}

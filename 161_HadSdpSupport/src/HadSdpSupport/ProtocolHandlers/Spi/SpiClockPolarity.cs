using System.Reflection;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// Specifies the SPI clock polarity.
    /// </summary>
    [ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public enum SpiClockPolarity
    {
        /// <summary>
        /// Indicates that the serial clock line remains low when no data is being transferred.
        /// </summary>
        Low = 0,
        /// <summary>
        /// Indicates that the serial clock line remains high when no data is being transferred.
        /// </summary>
        High = 16
    }
}

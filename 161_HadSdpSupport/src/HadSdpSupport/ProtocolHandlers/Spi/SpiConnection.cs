using System.Reflection;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// Specifies the SPI connection
    /// </summary>
    [ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public enum SpiConnection
    {
        /// <summary>
        /// Indicates a 4-wire connection (MOSI, MISO, SCLK and SS).
        /// </summary>
        FourWire = 0,
        /// <summary>
        /// Indicates a 3-wire connection (MOSI, SCLK and SS).
        /// </summary>
        ThreeWire = 128
    }
}

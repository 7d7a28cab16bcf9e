using System.Reflection;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// Specifies the SPI byte ordering.
    /// </summary>
    [ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public enum SpiByteFirst
    {
        /// <summary>Least significant byte (bit) first</summary>
        Lsb = 0,
        /// <summary>Most significant byte (bit) first</summary>
        Msb = 1
    }
}

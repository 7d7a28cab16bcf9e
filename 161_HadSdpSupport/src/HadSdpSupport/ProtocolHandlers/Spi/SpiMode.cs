using System.Reflection;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// Specifies the SPI mode.
    /// </summary>
    [ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public enum SpiMode
    {
        /// <summary>Specifies buffer mode of SPI channel.</summary>
        Buffer = 0,
        /// <summary>Specifies FIFO mode of SPI channel.</summary>
        Fifo = 1,
    }
}

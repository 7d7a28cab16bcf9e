using System.Reflection;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// Specifies the chip select polarity.
    /// </summary>
    [ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public enum SpiChipSelectPolarity
    {
        /// <summary>
        /// Indicates that the chip select line is active low (SS).
        /// </summary>
        ActiveLow = 0,
        /// <summary>
        /// Indicates that the chip select line is active high (SS ).
        /// </summary>
        ActiveHigh = 1
    }
}

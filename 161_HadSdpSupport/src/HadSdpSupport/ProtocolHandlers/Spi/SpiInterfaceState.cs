using System.Reflection;
namespace HadSdpSupport.ProtocolHandlers.Spi
{
    /// <summary>
    /// Specifies the state of the SPI interface.
    /// </summary>
    [ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    internal enum SpiInterfaceState
    {
        /// <summary>
        /// Disable is the all-zero value, so a default SpiInterfaceState field means disabled.
        /// </summary>
        Disable = 0x00000000,
        /// <summary>
        /// Enable sets bit 8 (0x100). This is not the same as SpiMaster.SpiInterfaceEnableBit
        /// (0x02000000).
        /// </summary>
        Enable = 0x00000100
    }
}

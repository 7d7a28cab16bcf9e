/*
 * Gathers the SPI bus settings shared by the SPI read, write and write/read handler interfaces,
 * each exposed as a configurable property.
 */
using DortaTor.Csa.Config;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// SPI helper for managing commonly used properties
    /// </summary>
    public interface ISpiHandler : IConfigurable
    {
        int SerialClockHz { get; set; }
        int CSDelayCycles { set; get; }
        int CSIndex { get; set; }
        int CSMode { get; set; }
        bool CSActiveHigh { get; set; }
        int Bus { get; set; }
        bool Cpha { get; set; }
        bool Cpol { get; set; }
        int BitsPerTransfer { get; set; }
    }
}

/*
 * Merges the SPI write and read contracts into one handler with separate word widths; both parents
 * derive from ISpiHandler, so the bus settings appear once.
 */
using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// Common interface for SPI write/read devices
    /// </summary>
    public interface ISpiWriteReadHandler : ISpiWriteHandler, ISpiReadHandler
    {
        bool ThreeWire { get; set; }
        bool HalfDuplex { get; set; }
        int BitsPerReadWord { get; set; }
        int BitsPerWriteWord { set; get; }
    }
}

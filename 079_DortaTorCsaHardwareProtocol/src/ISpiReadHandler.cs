using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// Interface for SPI read only devices
    /// </summary>
    public interface ISpiReadHandler : ISpiHandler, ITransactionResult<byte[]>
    {
        /// <summary>
        /// Counts words, not bytes; word width is BitsPerTransfer. MosiIdleHigh sets the MOSI level
        /// held during reads.
        /// </summary>
        int ReadWordCount { set; get; }
        bool MosiIdleHigh { set; get; }
    }
}

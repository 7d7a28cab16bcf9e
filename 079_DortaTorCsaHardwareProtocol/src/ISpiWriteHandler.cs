using DortaTor.Csa.Config;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// Interface for SPI write only devices
    /// </summary>
    public interface ISpiWriteHandler : ISpiHandler
    {
        /// <summary>
        /// WriteWordCount counts transfers, so its byte length depends on BitsPerTransfer.
        /// </summary>
        byte[] WriteBytes { get; set; }

        /// <summary>
        ///  A word is one Transfer.
        /// </summary>
        int WriteWordCount { set; get; }
    }
}

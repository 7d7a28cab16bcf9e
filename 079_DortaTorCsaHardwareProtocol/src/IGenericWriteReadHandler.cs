using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// Interface for generic 2 way transmission handlers
    /// </summary>
    public interface IGenericWriteReadHandler : IConfigurable, ITransactionResult<byte[]>
    {
        /// <summary>
        /// The counts are kept apart from WriteBytes, so WriteCount need not equal
        /// WriteBytes.Length. The result is the bytes read back.
        /// </summary>
        int ReadCount { get; set; }
        int WriteCount { get; set; }
        byte[] WriteBytes { get; set; }
    }
}

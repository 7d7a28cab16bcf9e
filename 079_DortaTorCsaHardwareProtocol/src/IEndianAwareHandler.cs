using DortaTor.Csa.Config;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// Interface for introducing endian awareness in handler.
    /// Handlers that inherit this interface require the fields to be initialized , if not , the default value is assigned.
    /// </summary>
    public interface IEndianAwareHandler : IConfigurable
    {
        /// <summary>
        /// The byte order to the underlying protocol
        /// </summary>
        ProtocolByteOrder EndianMode { set; get; }
    }
}

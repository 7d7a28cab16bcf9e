using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// The defining feature of this interface is that it inherits the configurable interface.
    /// Which allows the handler to be configurable by the device that owns the ADC
    /// </summary>
    public interface IAdcHandler : IConfigurable, ITransactionResult<ushort[]>
    {
        /// <summary>
        /// Samples come back as ushort[]. ChannelBitMask is a byte, so at most eight channels can
        /// be selected at once.
        /// </summary>
        uint SampleFrequencyHz { get; set; }
        byte ChannelBitMask { get; set; }
        int SampleCount { get; set; }
    }
}

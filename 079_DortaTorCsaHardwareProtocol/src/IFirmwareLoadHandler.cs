using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// For loading firmware onto some device
    /// </summary>
    public interface IFirmwareLoadHandler : IConfigurable, ITransactionResult<bool>
    {
        string FirmwarePath { set; get; }
        /// <summary>
        /// ForceReload asks the handler to load even when the device may already hold this
        /// firmware.
        /// </summary>
        bool ForceReload { set; get; }
        string Version { get; set; }
    }
}

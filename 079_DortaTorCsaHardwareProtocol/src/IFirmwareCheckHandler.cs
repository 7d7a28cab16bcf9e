using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// For querying the state of some device firmware
    /// </summary>
    public interface IFirmwareCheckHandler : IConfigurable, ITransactionResult<bool>
    {
        /// <summary>
        /// The bool result reports the outcome of checking the firmware at this path against
        /// Version.
        /// </summary>
        string FirmwarePath { set; get; }
        bool ExactMatch { set; get; }
        string Version { get; set; }
    }
}

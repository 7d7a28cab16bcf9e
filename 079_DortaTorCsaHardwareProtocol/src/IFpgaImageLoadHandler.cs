using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// For loading an FPGA image onto some device
    /// </summary>
    public interface IFpgaImageLoadHandler : IConfigurable, ITransactionResult<bool>
    {
        string ImagePath { get; set; }
        /// <summary>
        /// ForceReload asks for a reload even if the image may already be present; the Id
        /// properties pick the target FPGA.
        /// </summary>
        bool ForceReload { get; set; }
        string ChipComponentId { get; set; }
        string SelectionGroupId { get; set; }
    }
}

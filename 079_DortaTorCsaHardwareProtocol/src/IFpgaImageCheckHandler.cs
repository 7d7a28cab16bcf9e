using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// For querying the state of an FPGA image on some device
    /// </summary>
    public interface IFpgaImageCheckHandler : IConfigurable, ITransactionResult<bool>
    {
        /// <summary>
        /// ChipComponentId and SelectionGroupId pick which FPGA on the device the image is checked
        /// against.
        /// </summary>
        string ImagePath { get; set; }
        string ChipComponentId { get; set; }
        string SelectionGroupId { get; set; }
    }
}

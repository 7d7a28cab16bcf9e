using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Using this transaction, it is possible to read the value of a register. 
    /// The only required input parameter in the script is memory map name.
    /// </summary>
    [Transaction(
        IsScriptable = true,
        ScriptedName = "ReadRegister",
        UpdatesDevice = true,
        UpdatesSoftware = true,
        HelpText = "Reads the specified register from the part, returning the value that was read in hex format. This operation updates the ACE.Device and ACE.Software values.")]
    public class ReadRegisterTransaction : RawReadRegisterTransaction
    {
        #region Functions

        /// <inheritdoc/>
        protected override bool DeviceOnly => false;
        #endregion
    }
}

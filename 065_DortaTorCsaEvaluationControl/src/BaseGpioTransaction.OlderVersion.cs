#region Using Directives


using DortaTor.Csa.Evaluation.Control.Properties;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Units;

#endregion Using Directives

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// A GPIO transaction object.  This object defines basic Gpio interface
    /// such as port and pin names.
    /// </summary>
    public abstract class BaseGpioTransaction : MemoryMapTransactionResultBase<bool>
    {
        #region Public Methods

        /// <summary>
        /// The GPIO transactions read these parameters under a read access lock and never assign
        /// them, so they must be set before the transaction is invoked.
        /// </summary>
        public IDeviceParameter<bool> PinData { get; set; }
        public IDeviceParameter<bool> PinDirection { get; set; }

        #endregion Public Methods
    }
}

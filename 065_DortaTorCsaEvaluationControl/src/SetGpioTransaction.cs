/*
 * Sets the software level value of one GPIO pin from Data; no hardware write is made in this code.
 */
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Defines a GPIO write transaction.
    /// </summary>
    [Transaction(
        IsScriptable = true, 
        ScriptedName = "SetGpio", 
        UpdatesHardware = false, 
        UpdatesDevice = true, 
        HelpText = "Set the specified GPIO pin in the ACE software. This operation only affects the software value. [PortName][PinName][Data].")]
    public class SetGpioTransaction : BaseGpioTransaction
    {
        #region Fields
        /// <summary>
        /// Copied into PinData.Data on each run; starts false.
        /// </summary>
        private bool data = false;
        #endregion

        #region Properties
        /// <summary>
        /// Gets and sets the pin data.
        /// </summary>
        [TransactionProperties(IsScriptable=true, ScriptOrder=2, HelpText="Data to set the pin high or low.")]
        public bool Data
        {
            get
            {
                lock (LockObject)
                {
                    return data;
                }
            }

            set
            {
                lock (LockObject)
                {
                    data = value;
                }
            }
        }
        #endregion

        #region Transaction Method Overrides

        /// <summary>
        /// Performs the core operation of this transaction
        /// </summary>
        protected override void DoInvoke()
        {
            // The lock is taken on the whole port, not on the pin, so the pin's data is changed
            // under the port's access control.
            using (Port.AccessControl.GetAccess(AccessLevel.ReadWrite))
            {
                // Data is read through its property, which takes the transaction's own lock while
                // the port access is held.
                PinData.Data = Data;
            }
        }

        #endregion
    }
}

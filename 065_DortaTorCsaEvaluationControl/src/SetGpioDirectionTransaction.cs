/*
 * Sets the software direction value of one GPIO pin from Data, while holding read-write access on
 * the pin's direction object; no hardware write is made in this code.
 */
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Defines a GPIO Set Direction transaction.
    /// </summary>
    [Transaction(
        IsScriptable = true, 
        ScriptedName = "SetGpioDirection", 
        UpdatesHardware = false, 
        UpdatesDevice = true, 
        HelpText = "Set the specified GPIO pin direction in the ACE software. This operation only affects the software value. [PortName][PinName][Data].")]
    public class SetGpioDirectionTransaction : BaseGpioTransaction
    {
        #region Fields
        /// <summary>
        /// Copied into PinDirection.Data on each run; starts false.
        /// </summary>
        private bool data = false;
        #endregion

        #region Properties
        /// <summary>
        /// Gets and sets the pin data.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "Data to set the pin as input or output.")]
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
            // The lock is taken on the direction object itself, so the value is set under that
            // object's own access control.
            using (PinDirection.AccessControl.GetAccess(AccessLevel.ReadWrite))
            {
                PinDirection.Data = Data;
            }
        }

        #endregion
    }
}

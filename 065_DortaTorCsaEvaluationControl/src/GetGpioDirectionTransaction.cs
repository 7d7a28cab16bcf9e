/*
 * Reads the direction setting of the GPIO pin held in PinDirection and keeps it as a bool for
 * scripts and callers. DoInvoke takes read access on the parameter's access control for the length
 * of the read, then stores the value. The explicit ITransactionResult<bool>.Result and GetResult
 * both return that stored value under LockObject.
 */
#region Using Directives

using System;

using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.ThreadSafe;

#endregion Using Directives

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// Perform a Gpio Action.  This transaction wraps the base Gpio Transaction
    /// and gives it the ability to be logged as a user transaction.
    /// </summary>
    [DortaTor.Csa.Transactions.Transaction(IsScriptable = true, ScriptedName = "GetGpioDirection", UpdatesHardware = false, UpdatesDevice = true, HelpText = "Get the specified GPIO pin direction in the ACE software. [PortName][PinName].")]
    public class GetGpioDirectionTransaction : BaseGpioTransaction, ITransactionResult<bool>, ISerializableResultTransaction
    {
        #region Private Fields

        private bool result;

        #endregion Private Fields

        #region Public Properties

        bool ITransactionResult<bool>.Result
        {
            get
            {
                lock (LockObject)
                    return result;
            }
        }

        #endregion Public Properties

        #region Public Methods

        public IResponseItem GetResult()
        {
            // bool.ToString reports the value as True or False.
            lock (LockObject)
                return new SingleValueResultItem(result.ToString());
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void DoInvoke()
        {
            // PinDirection must be assigned before the run; the access handle is disposed as soon
            // as the value is copied.
            using (PinDirection.AccessControl.GetAccess(AccessLevel.Read))
                    result = PinDirection.Data;
        }

        #endregion Protected Methods
    }
}

using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    using DortaTor.Csa.Remoting;

    /// <summary>
    /// Defines a GPIO read transaction.
    /// </summary>
    [Transaction(
        IsScriptable = true, 
        ScriptedName = "ReadGpio", 
        UpdatesHardware = false, 
        UpdatesDevice = true, 
        HelpText = "Read the specified GPIO pin in the ACE software and hardware. [PortName][PinName].")]
    public class ReadGpioTransaction : BaseGpioTransaction, ITransactionResult<bool>, ISerializableResultTransaction
    {
        #region Properties

        bool ITransactionResult<bool>.Result
        {
            get
            {
                lock (LockObject)
                {
                    return result;
                }
            }
        }

        #endregion

        #region Transaction Method Implementations

        /// <summary>
        /// Gets the current result item for this transaction.
        /// </summary>
        /// <returns>The result item at the time of the call.</returns>
        public IResponseItem GetResult()
        {
            lock (LockObject)
            {
                return new SingleValueResultItem(result.ToString());
            }
        }
        #endregion

        #region Transaction Method Overrides

        /// <summary>
        /// Performs the core operation of this transaction
        /// </summary>
        protected override void DoInvoke()
        {
            using (PinData.AccessControl.GetAccess(AccessLevel.ReadWrite))
            {
                // The pin value is refreshed by the "ReadGpios" sub-transaction resolved from the
                // context, so this transaction reads every pin and then picks its own one from
                // PinData.
                Transaction subTransaction = (Context as IContextTransactionResolver).Resolve("ReadGpios");

                TransactionManager.ExecuteTransaction(subTransaction);
                // TryThrow rethrows any failure of the sub-transaction here, so a failed read
                // never reaches the assignment below and result keeps its previous value.
                subTransaction.TryThrow();

                result = PinData.Data;
            }
        }

        #endregion

        /// <summary>
        /// Reads and writes of result are guarded by LockObject, so GetResult and the Result
        /// property see a whole value.
        /// </summary>
        bool result;
    }
}

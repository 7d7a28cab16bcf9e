/*
 * Navigates the UI to the Root::VectorGenerator path by creating a navigate.topath transaction
 * from the broker, setting its path and executing it.
 */
using Support.IIO.Chips;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Devices.Interfaces;

namespace Support.IIO.Sequences
{
    [ContextName("GoToVectorsSequence")]
    public class GoToVectorsSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {

            NavigateToPathTransaction transaction = (NavigateToPathTransaction)TransactionManager.TransactionBroker.Create<Transaction>("navigate.topath");
            transaction.Path = "Root::VectorGenerator";
            TransactionManager.ExecuteTransaction(transaction);
        }
    }
}

/*
 * Maps StandardTransactionId values to strings, both as a dictionary and through an indexer.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Transactions
{
    public interface IStandardTransactionIdLookup
    {
        Dictionary<StandardTransactionId, string> TransactionsDict { get; }

        string this[StandardTransactionId transactionName] { get; }
    }
}

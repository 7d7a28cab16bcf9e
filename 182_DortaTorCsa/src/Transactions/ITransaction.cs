/*
 * Exposes a transaction's command, whether it holds an exception, and the exception itself.
 */
using System;

namespace DortaTor.Csa.Transactions
{
    public interface ITransaction
    {
        ITransactionCommand Command { get; }
        bool HasException { get; }
        Exception ErrorCause { get; }
    }
}

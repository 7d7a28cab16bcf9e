/*
 * Looks up transactions by generic name, either directly or through a Try form with an out
 * parameter, and lists the names it can resolve.
 */
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Transactions
{
    public interface IContextTransactionResolver
    {
        ContextTransaction Resolve(string genericName);
        bool TryResolve(string genericName, out Transaction transaction);
        IEnumerable<String> AvailableTransactions();
    }
}

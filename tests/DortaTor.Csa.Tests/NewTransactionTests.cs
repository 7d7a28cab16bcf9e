/*
 * Checks that a transaction built with new and run through the static ExecuteTransaction reports
 * its failure through the TransactionError event of the manager created just before it.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Tests
{
    /// <summary>
    /// Transactions made with <c>new</c>, not through the broker, as finders and sequences do.
    /// </summary>
    [Collection("TransactionManager")]
    public class NewTransactionTests
    {
        [Fact]
        public void FailingTransactionMadeWithNewReportsItsError()
        {
            // The broker gets null as its second argument, and NoPolling answers the manager's
            // polling calls without WPF.
            var manager = new TransactionManager(new TransactionBroker(new NamedTypeFactory(), null, new TransactionPropertyParser()), new NoPolling());
            var errors = new List<Transaction>();
            manager.TransactionError += (s, e) => errors.Add(e.Transaction);
            var transaction = new FailingTransaction();

            TransactionManager.ExecuteTransaction(transaction);

            Assert.Same(transaction, errors.Single());
            // The asserted message comes from FailingTransaction.
            Assert.Equal("device not answering", transaction.ErrorCause.Message);
        }
    }
}

/*
 * Event data for one transaction run: the transaction, the thread it ran on, its nesting level and
 * its silence flag, all captured at construction and read-only afterwards.
 */
using System;
using System.Threading;

namespace DortaTor.Csa.Transactions
{
    public class TransactionEventArgs : EventArgs
    {
        private readonly Transaction transaction;

        private readonly int threadId;

        private readonly int level;

        private readonly bool isSilent;

        public TransactionEventArgs(Transaction transaction)
        {
            // The null check must come before IsSilent is read below.
            transaction.AssertNotNull(nameof(transaction));
            this.transaction = transaction;
            // This overload records the calling thread's managed id and nesting level 0.
            this.threadId = Thread.CurrentThread.ManagedThreadId;
            this.level = 0;
            // Copied at construction, so a later change to the transaction's flag, such as the
            // reset TransactionManager does after a run, is not reflected here.
            this.isSilent = transaction.IsSilent;
        }

        public TransactionEventArgs(Transaction transaction, int threadId)
        {
            transaction.AssertNotNull(nameof(transaction));
            this.transaction = transaction;
            this.threadId = threadId;
            this.level = 0;
            this.isSilent = transaction.IsSilent;
        }

        public TransactionEventArgs(Transaction transaction, int threadId, int level)
        {
            transaction.AssertNotNull(nameof(transaction));
            this.transaction = transaction;
            this.threadId = threadId;
            // TransactionManager passes the depth before incrementing it, so the outermost run has
            // level 0.
            this.level = level;
            this.isSilent = transaction.IsSilent;
        }

        public Transaction Transaction
        {
            get { return this.transaction; }
        }

        public int Level
        {
            get { return this.level; }
        }

        public int ThreadId
        {
            get { return this.threadId; }
        }

        public bool IsSilent
        {
            get { return this.isSilent; }
        }
    }
}

/*
 * Runs transactions through one process-wide current manager, set by the most recently constructed
 * instance. The static ExecuteTransaction overloads fetch that manager and the calling thread's
 * monitor under a shared lock, then run the transaction outside it: lock the transaction's
 * resources with a timeout, track nesting depth per thread, force silence on runs nested inside a
 * silent one, raise Starting, invoke, and in the finally block restore depth and silence, unlock,
 * and raise Error on failure followed by Finished. The default timeout comes from application
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Threading;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Transactions
{
    public class TransactionManager
    {
        private static readonly object LockObject = new object();

        /// <summary>
        /// One monitor per managed thread id; an entry is created the first time that thread runs a
        /// transaction.
        /// </summary>
        private static readonly Dictionary<int, TransactionMonitor> Monitors = new Dictionary<int, TransactionMonitor>();

        /// <summary>
        /// Static, so each new TransactionManager replaces the previous one for every static
        /// caller.
        /// </summary>
        private static TransactionManager currentManager;

        private readonly ITransactionBroker transactionBroker;

        private readonly IPollingManager pollingManager;

        private readonly int defaultTimeout;

        public TransactionManager(ITransactionBroker transactionBroker, IPollingManager pollingManager)
        {
            transactionBroker.AssertNotNull(nameof(transactionBroker));
            pollingManager.AssertNotNull(nameof(pollingManager));
            lock (LockObject)
            {
                currentManager = this;
            }

            this.transactionBroker = transactionBroker;
            this.pollingManager = pollingManager;
            // Reads the "TransactionTimeout" app setting in milliseconds, with 5000 given to
            // SafeCast as the fallback.
            this.defaultTimeout = ConfigurationManager.AppSettings["TransactionTimeout"]
                .SafeCast<int>(5000);
        }

        public event EventHandler<TransactionEventArgs> TransactionStarting;

        public event EventHandler<TransactionEventArgs> TransactionFinished;

        public event EventHandler<TransactionEventArgs> TransactionError;

        public static ITransactionBroker TransactionBroker
        {
            get
            {
                // Dereferences currentManager unchecked, so a manager must have been constructed
                // before these static properties are read.
                return currentManager.transactionBroker;
            }
        }
        
        internal static IPollingManager PollingManager
        {
            get
            {
                return currentManager.pollingManager;
            }
        }

        public static void ExecuteTransaction(Transaction transaction)
        {
            transaction.AssertNotNull(nameof(transaction));

            TransactionManager tm;
            TransactionMonitor monitor;

            lock (LockObject)
            {
                if (currentManager == null)
                {
                    throw new InvalidOperationException("Transaction Manager is not initialized!");
                }

                tm = currentManager;
                // Fetched under the lock because Monitors is a plain Dictionary shared by all
                // threads.
                monitor = GetMonitor();
            }

            // Runs outside the lock so a long transaction on one thread does not stop other
            // threads from starting theirs.
            tm.DoExecuteTransaction(transaction, monitor, tm.defaultTimeout);
        }

        public static void ExecuteTransaction(Transaction transaction, int milliTimeout)
        {
            transaction.AssertNotNull(nameof(transaction));

            TransactionManager tm;
            TransactionMonitor monitor;

            lock (LockObject)
            {
                if (currentManager == null)
                {
                    throw new InvalidOperationException("Transaction Manager is not initialized!");
                }

                tm = currentManager;
                monitor = GetMonitor();
            }

            tm.DoExecuteTransaction(transaction, monitor, milliTimeout);
        }

        private static TransactionMonitor GetMonitor()
        {
            // Keyed by the current thread, and the run below is synchronous on that thread, so a
            // monitor's counters are changed only by its own thread.
            if (!Monitors.TryGetValue(Thread.CurrentThread.ManagedThreadId, out var monitor))
            {
                monitor = new TransactionMonitor
                {
                    ExecutionLevel = 0,
                    StickySilenceLevel = int.MaxValue, 
                    ThreadId = Thread.CurrentThread.ManagedThreadId
                };
                Monitors[monitor.ThreadId] = monitor;
            }

            return monitor;
        }

        private void DoExecuteTransaction(Transaction transaction, TransactionMonitor monitor, int milliTimeout)
        {
            TransactionEventArgs eventArgs = null;
            var transactionResult = false;
            IResourceLocker locker = transaction;
            // Called before the try, so if locking throws, no depth change, silence change or
            // event happens.
            locker.Lock(milliTimeout);
            try
            {
                // Example: a silent transaction at level 0 sets the sticky level to 0; any
                // transaction nested in it (level 1 or deeper) is forced silent; later a
                // non-silent transaction back at level 0 equals the sticky level and resets it to
                // int.MaxValue.
                if (monitor.ExecutionLevel > monitor.StickySilenceLevel)
                {
                    transaction.IsSilent = true;
                }
                else if (transaction.IsSilent)
                {
                    monitor.StickySilenceLevel = monitor.ExecutionLevel;
                }
                else if (monitor.ExecutionLevel == monitor.StickySilenceLevel)
                {
                    monitor.StickySilenceLevel = int.MaxValue;
                }

                // The pre-increment depth goes into the event args, so the outermost run is level
                // 0; the finally block undoes the increment.
                eventArgs = new TransactionEventArgs(transaction, monitor.ThreadId, monitor.ExecutionLevel++);
                this.OnTransactionStarting(eventArgs);
                transactionResult = transaction.TryInvoke();
                // Only top-level runs are traced, with their named properties.
                if (eventArgs.Level == 0)
                {
                    Trace.WriteLine(
                        $"Thread #{Thread.CurrentThread.ManagedThreadId:X}, ran {transaction.Name} - {transaction.GetScriptableProperties(Transaction.ScriptOutputFormat.NamedProperties)}");
                }
            }
            finally
            {
                // Decremented in finally so the depth is restored even when invoking or a Starting
                // handler throws.
                monitor.ExecutionLevel--;
                // After the decrement a run that was forced silent still sits above the sticky
                // level and gets IsSilent set back to false; for example with sticky 0 a nested
                // run entered at 1 returns to 1, and 1 > 0 clears its flag, while the silent outer
                // run returns to 0 and keeps its own flag.
                if (monitor.ExecutionLevel > monitor.StickySilenceLevel)
                {
                    transaction.IsSilent = false;
                }

                locker.Unlock();
                // transactionResult stays false when TryInvoke reports failure or when anything
                // before it threw, so Error is raised in both cases and always before Finished.
                if (!transactionResult)
                {
                    this.OnTransactionError(eventArgs);
                }

                this.OnTransactionFinished(eventArgs);
            }
        }

        private void OnTransactionStarting(TransactionEventArgs e)
        {
            e.Raise(this, ref this.TransactionStarting);
        }

        private void OnTransactionFinished(TransactionEventArgs e)
        {
            e.Raise(this, ref this.TransactionFinished);
        }

        private void OnTransactionError(TransactionEventArgs e)
        {
            // Logs the name, thread, context path (or "None" when there is no context), named
            // properties, nesting level and ErrorCause before notifying subscribers.
            Logging.TraceLogger.WriteLine(
                $"Error invoking transaction {e.Transaction.Name} on Thread {e.ThreadId}:{Environment.NewLine}" +
                $"\tContext: {(e.Transaction as IContextAware)?.Context?.GetPath() ?? "None"}{Environment.NewLine}" +
                $"\tArguments: {e.Transaction.GetScriptableProperties(Transaction.ScriptOutputFormat.NamedProperties)}{Environment.NewLine}" +
                $"\tLevel: {e.Level}{Environment.NewLine}" +
                $"\t{e.Transaction.ErrorCause}");


            e.Raise(this, ref this.TransactionError);
        }
    }
}

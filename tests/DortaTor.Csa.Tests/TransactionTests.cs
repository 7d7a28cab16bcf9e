/*
 * Defines small transactions and a factory that resolves types by name, then drives them through
 * TransactionBroker and TransactionManager. The tests cover looking up a context transaction by
 * its context name, nesting one transaction in another, and timing out on a transaction locked by
 * another thread. They also cover reporting a failure, averaging polling durations, comparing a
 * previous result with an expected list, and parsing and writing scriptable properties. Every test
 * builds its own broker and manager, but transactions run through the static ExecuteTransaction.
 * The class is therefore placed in the TransactionManager collection, which keeps xUnit from
 * running it in parallel with other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DortaTor.Csa;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using Xunit;

namespace DortaTor.Csa.Tests
{
    [ContextName("Pump")]
    public class PumpTransaction : ContextTransaction
    {
        /// <summary>
        /// Runs is static and shared by every PumpTransaction, so it is raised with Interlocked and
        /// checked against the value read just before running.
        /// </summary>
        public static int Runs;

        [TransactionProperties(IsScriptable = true)]
        public int Count { get; set; }

        public override IObjectNode Context { get; set; }

        /// <summary>
        /// Accepts every target node as context.
        /// </summary>
        public override bool ValidateContext(IObjectNode target) => true;

        protected override void DoInvoke() => Interlocked.Increment(ref Runs);
    }

    [Transaction(IsScriptable = true)]
    public class SettingsTransaction : Transaction
    {
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public int Address { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public string Label { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public byte[] Data { get; set; }

        protected override void DoInvoke()
        {
        }
    }

    public class OuterTransaction : Transaction
    {
        public Transaction Inner { get; set; }

        /// <summary>
        /// Calling the static executor from inside DoInvoke makes the inner transaction run one
        /// nesting level below this one.
        /// </summary>
        protected override void DoInvoke() => TransactionManager.ExecuteTransaction(this.Inner);
    }

    public class FailingTransaction : Transaction
    {
        protected override void DoInvoke() => throw new InvalidOperationException("device not answering");
    }

    public class ReadTransaction : Transaction<byte[]>
    {
        public byte[] Value { get; set; }

        /// <summary>
        /// Returns whatever Value holds, so a test can choose the result that a following assert
        /// transaction compares.
        /// </summary>
        protected override byte[] DoInvokeForResult() => this.Value;
    }

    public class ReadAssertTransaction : AssertEqualTransaction<string>
    {
    }

    /// <summary>
    /// Resolves transactions by component name, as the program's container does for the components it registers
    /// under <c>type.ComponentName()</c>.
    /// </summary>
    internal sealed class NamedTypeFactory : IGenericFactory
    {
        private readonly Dictionary<string, Type> types;

        public NamedTypeFactory(params Type[] types)
        {
            // Types are keyed by ComponentName without regard to case; ToDictionary throws if two
            // types share a name.
            this.types = types.ToDictionary(t => t.ComponentName(), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds any requested type with its parameterless constructor, so transactions that were
        /// not registered by name can still be created by type.
        /// </summary>
        public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

        /// <summary>
        /// An id that was not registered throws KeyNotFoundException from the dictionary lookup.
        /// </summary>
        public TService GetById<TService>(string id) => (TService)Activator.CreateInstance(this.types[id]);

        public void Release<TService>(TService instance)
        {
        }
    }

    [Collection("TransactionManager")]
    public class TransactionTests
    {
        private readonly TransactionBroker broker;
        private readonly TransactionManager manager;

        public TransactionTests()
        {
            // Only PumpTransaction and SettingsTransaction are registered by name; every other
            // transaction here is created by type.
            this.broker = new TransactionBroker(new NamedTypeFactory(typeof(PumpTransaction), typeof(SettingsTransaction)), null, new TransactionPropertyParser());
            // The manager's TransactionStarting and TransactionError events are what the tests
            // subscribe to, even though execution goes through the static ExecuteTransaction.
            this.manager = new TransactionManager(this.broker, new NoPolling());
        }

        [Fact]
        public void BrokerFindsContextTransactionByItsContextNameAndManagerRunsIt()
        {
            // The lookup uses the name from ContextName; the created transaction is named @Pump,
            // and the lookup below accepts that form as well.
            var transaction = this.broker.Create<Transaction>("Pump");
            var runs = PumpTransaction.Runs;

            TransactionManager.ExecuteTransaction(transaction);

            Assert.IsType<PumpTransaction>(transaction);
            Assert.Equal("@Pump", transaction.Name);
            Assert.Equal(runs + 1, PumpTransaction.Runs);
            Assert.False(transaction.HasException);
            // A second request gets a fresh clone of the cached prototype.
            Assert.NotSame(transaction, this.broker.Create<Transaction>("@Pump"));
        }

        [Fact]
        public void NestedTransactionRunsOneLevelDeeper()
        {
            var levels = new List<(string, int)>();
            this.manager.TransactionStarting += (s, e) => levels.Add((e.Transaction.GetType().Name, e.Level));
            var outer = this.broker.Create<OuterTransaction>();
            outer.Inner = this.broker.Create<PumpTransaction>();

            TransactionManager.ExecuteTransaction(outer);

            // The outer transaction starts at level 0, and the inner one, started inside its
            // DoInvoke, reports level 1.
            Assert.Equal(new[] { ("OuterTransaction", 0), ("PumpTransaction", 1) }, levels);
        }

        [Fact]
        public void TransactionLockedByAnotherThreadTimesOut()
        {
            var transaction = this.broker.Create<PumpTransaction>();
            var locked = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var holder = new Thread(() =>
            {
                ((IResourceLocker)transaction).Lock(1000);
                // The holder keeps the lock until release is set, and locked tells the main thread
                // that the lock is already taken.
                locked.Set();
                release.Wait();
                ((IResourceLocker)transaction).Unlock();
            });
            holder.Start();
            // Waiting here makes sure the lock is held before the main thread tries to run the
            // transaction.
            locked.Wait();

            try
            {
                // While another thread holds the lock, ExecuteTransaction with a 50 argument
                // throws TimeoutException instead of running the transaction.
                Assert.Throws<TimeoutException>(() => TransactionManager.ExecuteTransaction(transaction, 50));
            }
            finally
            {
                // Releasing in finally lets the holder unlock and finish even when the assertion
                // fails, so Join does not hang.
                release.Set();
                holder.Join();
            }
        }

        [Fact]
        public void FailingTransactionReportsItsErrorCause()
        {
            var errors = new List<Transaction>();
            this.manager.TransactionError += (s, e) => errors.Add(e.Transaction);
            var transaction = this.broker.Create<FailingTransaction>();

            // The exception from DoInvoke does not escape ExecuteTransaction. It is stored as
            // ErrorCause and reported once through TransactionError, and it is thrown again,
            // wrapped, only when TryThrow is called.
            TransactionManager.ExecuteTransaction(transaction);

            Assert.Same(transaction, errors.Single());
            Assert.True(transaction.HasException);
            Assert.Equal("device not answering", transaction.ErrorCause.Message);
            Assert.Throws<Exception<TransactionExceptionArgs>>(() => transaction.TryThrow());
        }

        [Fact]
        public void PollingTaskAveragesDurationsAndCountsOverruns()
        {
            var task = new PollingTask(100, 10, true, 1);

            task.LogDuration(4);
            task.LogDuration(8);
            task.LogDuration(30);

            // The average is (4 + 8 + 30) / 3 = 14, and exactly one of the three durations is
            // counted as a limit violation.
            Assert.Equal(14, task.AvgMilliDuration);
            Assert.Equal(1, task.LimitViolationCount);
        }

        [Fact]
        public void AssertEqualComparesExpectedListWithPreviousResult()
        {
            var read = this.broker.Create<ReadTransaction>();
            read.Value = new byte[] { 0xFF, 0x31, 0x00 };
            TransactionManager.ExecuteTransaction(read);

            // The expected value is a comma-separated list of hex bytes compared with the array
            // the previous transaction returned; a difference in the last byte is enough to fail.
            var pass = this.CreateAssert(read, "0xFF, 0x31, 0x00");
            var fail = this.CreateAssert(read, "0xFF, 0x31, 0x01");
            TransactionManager.ExecuteTransaction(pass);
            TransactionManager.ExecuteTransaction(fail);

            Assert.False(pass.HasException);
            Assert.True(fail.HasException);
            // The failure is an Exception carrying AssertExceptionArgs, whose Code is the
            // AssertFailedResult text set in CreateAssert.
            Assert.Equal("mismatch", ((Exception<AssertExceptionArgs<string>>)fail.ErrorCause).Args.Code);
        }

        private ReadAssertTransaction CreateAssert(Transaction previous, string expected)
        {
            var assert = this.broker.Create<ReadAssertTransaction>();
            // Previous names the transaction whose result is checked, and AssertFailedResult
            // becomes the code of the failure.
            assert.Previous = previous;
            assert.ExpectedResult = expected;
            assert.AssertFailedResult = "mismatch";
            return assert;
        }

        [Fact]
        public void ParserSetsAndWritesScriptableProperties()
        {
            var transaction = this.broker.Create<SettingsTransaction>();

            // Numbers may be written with 0x or 'h, quoted strings may contain commas and byte
            // arrays are given in parentheses, as the expected values below show.
            transaction.SetScriptableProperties("Address=0x1F, Label=\"chip, A\", Data=(1, 0x10, 'hFF)");

            Assert.Equal(0x1F, transaction.Address);
            Assert.Equal("chip, A", transaction.Label);
            Assert.Equal(new byte[] { 1, 0x10, 0xFF }, transaction.Data);

            var copy = this.broker.Create<SettingsTransaction>();
            // Writing the properties and parsing them into a fresh instance yields the same text
            // again, so the written form round-trips through the parser.
            copy.SetScriptableProperties(transaction.GetScriptableProperties());
            Assert.Equal(transaction.GetScriptableProperties(), copy.GetScriptableProperties());
        }

        [Fact]
        public void ParserRejectsValueThatIsNoNumber()
        {
            var transaction = this.broker.Create<SettingsTransaction>();

            // A value that cannot be read as a number makes SetScriptableProperties throw
            // FormatException.
            Assert.Throws<FormatException>(() => transaction.SetScriptableProperties("Address=zz"));
        }
    }
}

/*
 * Runs a failing and a passing transaction through separate command view models. It checks that
 * only the failing one shows an error, that its message carries the failure text, and that
 * ClearErrorMessage hides the error again.
 */
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.ViewModels;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    public class TransactionCommandTests
    {
        public TransactionCommandTests()
        {
            // xUnit runs this constructor before each test; the test then reaches the broker
            // through the static TransactionManager.TransactionBroker.
            new TransactionManager(new TransactionBroker(new TypeFactory(), null, new TransactionPropertyParser()), new NoPolling());
        }

        [Fact]
        public void AButtonWhoseTransactionFailsShowsTheErrorUntilARunPasses()
        {
            var count = TransactionManager.TransactionBroker.Create<CountTransaction>();
            var fail = TransactionManager.TransactionBroker.Create<FailTransaction>();
            var failing = new TransactionCommandViewModel(fail);
            var passing = new TransactionCommandViewModel(count);

            // The failing command runs first and the passing one second, which shows that the
            // error state is kept per command.
            failing.Command.Execute(null);
            passing.Command.Execute(null);

            Assert.True(failing.IsErrorVisible);
            Assert.Contains("the chip did not answer", failing.ErrorMessage);
            Assert.False(passing.IsErrorVisible);

            failing.ClearErrorMessage();
            Assert.False(failing.IsErrorVisible);
        }
    }
}

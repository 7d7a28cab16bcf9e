/*
 * Checks that SetIntParameterTransaction, given a virtual device as context and the script text
 * "count, 7", finds that device's int parameter and sets its data from 3 to 7. The test builds its
 * own TransactionManager and creates the transaction from the manager's static broker.
 */
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Control.Tests
{
    public class SetParameterTransactionTests
    {
        [Fact]
        public void ScriptedSetIntParameterSetsTheParameterData()
        {
            new TransactionManager(new TransactionBroker(new TypeFactory(), null, new TransactionPropertyParser()), new NoPolling());
            var device = new VirtualDevice();
            var count = new VirtualParameter<int>("Count", "count", 3);
            ((DeviceParameterCollection)device.Parameters).Add(count);
            var set = TransactionManager.TransactionBroker.Create<SetIntParameterTransaction>();
            set.Context = device;
            set.SetScriptableProperties("count, 7");

            TransactionManager.ExecuteTransaction(set);
            set.TryThrow();

            Assert.Equal(7, count.Data);
        }
    }
}

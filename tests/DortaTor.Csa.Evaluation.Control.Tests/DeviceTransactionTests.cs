/*
 * Runs device transactions against a virtual device: reading an enumerated parameter, restoring
 * defaults, and exporting and importing registers as CSV. The constructor sets up the static
 * transaction manager and adds the gain parameter, and xUnit builds a new instance for each test,
 * so each test starts from a fresh device and gain. Each transaction is created from the broker,
 * given its context and properties, executed, and then checked through TryThrow, ErrorCause or
 * GetResult.
 */
using System;
using System.IO;
using System.Numerics;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Control.Tests
{
    public class DeviceTransactionTests
    {
        private readonly VirtualDevice device = new VirtualDevice();
        /// <summary>
        /// Gain starts at 1 and its validator maps 0, 1 and 2 to the display names "-6", "0" and
        /// "6".
        /// </summary>
        private readonly VirtualParameter<int> gain = new VirtualParameter<int>("Gain", "gain", 1,
            new VirtualEnumerationValidator<int>(new[] { new EnumerationElement<int>("-6", 0), new EnumerationElement<int>("0", 1), new EnumerationElement<int>("6", 2) }));

        public DeviceTransactionTests()
        {
            // The instance is discarded; the tests then work only through the static
            // TransactionManager members this construction sets up.
            new TransactionManager(new TransactionBroker(new TypeFactory(), null, new TransactionPropertyParser()), new NoPolling());
            ((DeviceParameterCollection)this.device.Parameters).Add(this.gain);
        }

        [Fact]
        public void GetEnumParameterAnswersTheDisplayNameOfTheValue()
        {
            this.gain.Data = 2;
            var get = TransactionManager.TransactionBroker.Create<GetIntEnumParameterTransaction>();
            get.Context = this.device;
            // Fills the transaction's properties from script text; here the single value is the
            // parameter id.
            get.SetScriptableProperties("gain");

            TransactionManager.ExecuteTransaction(get);
            get.TryThrow();

            // Data 2 maps to display name "6" through the validator.
            Assert.Equal("6", ((SingleValueResultItem)get.GetResult()).Value);
        }

        [Fact]
        public void GetEnumParameterOfAParameterWithoutEnumerationFails()
        {
            ((DeviceParameterCollection)this.device.Parameters).Add(new VirtualParameter<int>("Count", "count", 3));
            var get = TransactionManager.TransactionBroker.Create<GetIntEnumParameterTransaction>();
            get.Context = this.device;
            get.ParameterId = "count";

            TransactionManager.ExecuteTransaction(get);

            // No TryThrow here: the failure is read from ErrorCause, because "count" has no
            // enumeration validator.
            Assert.Contains("does not have enumerated values", get.ErrorCause.Message);
        }

        [Fact]
        public void SetToSoftwareDefaultsRestoresTheDeviceParameters()
        {
            this.gain.Data = 2;
            var reset = TransactionManager.TransactionBroker.Create<SetToSoftwareDefaultsTransaction>();
            reset.Context = this.device;

            TransactionManager.ExecuteTransaction(reset);
            reset.TryThrow();

            // Restores gain from 2 to its default of 1.
            Assert.Equal(1, this.gain.Data);
        }

        [Fact]
        public void ExportedRegistersImportBackIntoTheMap()
        {
            var map = new MemoryMap.MemoryMap("chip");
            var config = new Register("config", "CONFIG", 8, 0x10, 0x01);
            var registerMap = new RegisterMap("main", "Main", 0, 8);
            registerMap.AddRegister(config);
            map.AddRegisterMap(registerMap);
            ((IAccessControlledResource)map).InitAccessControl(new AccessProvider(AccessLevel.WriteRead));
            config.Data = 0x5A;
            var csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");

            try
            {
                var export = TransactionManager.TransactionBroker.Create<ExportRegistersTransaction>();
                export.MemoryMap = map;
                export.CsvPath = csv;
                TransactionManager.ExecuteTransaction(export);
                export.TryThrow();
                // One row of address, value and register-map name: register at 0x10 with data 0x5A
                // in map "Main".
                Assert.Equal("0x10,0x5A,Main", File.ReadAllText(csv));

                config.Data = 0;
                // Clears the register and adds a row whose address cannot be parsed, so the import
                // must restore 0x5A from the good row and still finish.
                File.AppendAllText(csv, Environment.NewLine + "0xZZ,0x01,Main");
                var import = TransactionManager.TransactionBroker.Create<ImportRegistersTransaction>();
                import.Context = this.device;
                import.MemoryMap = map;
                import.CsvPath = csv;
                TransactionManager.ExecuteTransaction(import);
                import.TryThrow();

                Assert.Equal(new BigInteger(0x5A), config.Data);
                // The row with a bad address is skipped and reported.
                Assert.Equal("File imported with exceptions.", ((SingleValueResultItem)import.GetResult()).Value);
            }
            finally
            {
                File.Delete(csv);
            }
        }
    }
}

/*
 * Runs the GPIO transactions against a test chip with two named ports. The chip keeps each pin's
 * level in a boolean parameter whose id is built from pin and port in lower case, such as
 * "led-data-porta". Each test creates transactions from the static broker that the constructor
 * sets up, executes them with the chip as context, and checks either the result, the pin
 * parameters or the error cause.
 */
using System;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Control.Tests
{
    /// <summary>
    /// A chip with GPIO ports PortA, of pins RESET and LED, and PortB, of pins P10 and P1.
    /// </summary>
    public class GpioChip : ChipBase
    {
        /// <summary>
        /// Port indexes 0 and 1; the second name of each pair is the lower-case form the parameter
        /// ids use.
        /// </summary>
        public GpioChip()
        {
            this.AddPort(new GpioPort(this, 0, "PortA", "porta", "RESET", "LED"));
            this.AddPort(new GpioPort(this, 1, "PortB", "portb", "P10", "P1"));
        }

        /// <summary>
        /// Empty overrides: the chip needs only the pin parameters its ports create.
        /// </summary>
        protected override void InitializeParameters()
        {
        }

        protected override void GenerateWizards()
        {
        }

        protected override void DoRestoreParameterDefaults(Func<IDeviceParameter, bool> filter)
        {
        }
    }

    public class GpioTransactionTests
    {
        private readonly GpioChip chip = new GpioChip();

        public GpioTransactionTests()
        {
            // Constructed for its effect on the static TransactionManager members used below;
            // xUnit builds a new instance, and a new chip, for each test.
            new TransactionManager(new TransactionBroker(new TypeFactory(), null, new TransactionPropertyParser()), new NoPolling());
        }

        [Fact]
        public void SetGpioSetsThePinThatGetGpioThenAnswers()
        {
            var set = TransactionManager.TransactionBroker.Create<SetGpioTransaction>();
            set.Context = this.chip;
            // Script text gives port, pin and value, separated by commas.
            set.SetScriptableProperties("PortA, LED, true");
            TransactionManager.ExecuteTransaction(set);
            set.TryThrow();

            var get = TransactionManager.TransactionBroker.Create<GetGpioTransaction>();
            get.Context = this.chip;
            get.PortName = "PortA";
            get.PinName = "LED";
            TransactionManager.ExecuteTransaction(get);
            get.TryThrow();

            Assert.Equal("True", ((SingleValueResultItem)get.GetResult()).Value);
            // Setting LED must leave the other pin of the port, RESET, false.
            Assert.False(this.chip.Parameters.FindParameter<bool>("reset-data-porta").Data);
        }

        [Fact]
        public void SetGpioOfPinP1LeavesPinP10()
        {
            var set = TransactionManager.TransactionBroker.Create<SetGpioTransaction>();
            set.Context = this.chip;
            // P1 is a prefix of P10, so this checks that the pin is matched by its whole name.
            set.SetScriptableProperties("PortB, P1, true");
            TransactionManager.ExecuteTransaction(set);
            set.TryThrow();

            Assert.True(this.chip.Parameters.FindParameter<bool>("p1-data-portb").Data);
            Assert.False(this.chip.Parameters.FindParameter<bool>("p10-data-portb").Data);
        }

        [Fact]
        public void WriteGpioWithoutTheChipsWriteGpiosSequenceFails()
        {
            var write = TransactionManager.TransactionBroker.Create<WriteGpioTransaction>();
            write.Context = this.chip;
            write.PortName = "PortA";
            write.PinName = "RESET";
            write.Data = true;

            TransactionManager.ExecuteTransaction(write);

            // GpioChip defines no write sequence, so the transaction fails to resolve it and
            // reports a ResolveExceptionArgs error instead of throwing.
            Assert.IsType<Exception<ResolveExceptionArgs>>(write.ErrorCause);
        }
    }
}

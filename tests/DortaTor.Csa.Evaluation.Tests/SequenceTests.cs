/*
 * Checks device sequences. Transaction types marked with ContextName are registered in
 * NamedTypeFactory. InitSequences attaches them to a VirtualDevice from references that give a
 * role (Id), a name, or both. The sequences are then looked up by name or role, run against the
 * device, report failures and have properties set by name. NamedTypeFactory is also used by
 * MemoryMapTests and RemotingTests to build their transaction brokers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Tests
{
    /// <summary>
    /// "Reset" matches the Name of the sequence reference given in SequenceTests.
    /// </summary>
    [ContextName("Reset")]
    public class TestResetSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            // Context is the device the sequence was initialised with. Each run adds one to its
            // Resets parameter.
            var device = (Devices.Interfaces.IDevice)this.Context;
            ((IDeviceParameter<int>)device.Parameters["virtual-parameter-resets"]).Data++;
        }
    }

    [ContextName("Setup")]
    public class FailingSetupSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            // The message is recorded before the throw. The failure then shows in the validation
            // messages as well as through the error path.
            this.AddErrorMessage("no board");
            throw new InvalidOperationException("no board");
        }
    }

    /// <summary>
    /// Creates transactions by their component name, as the plug-in extensions register them.
    /// </summary>
    internal sealed class NamedTypeFactory : IGenericFactory
    {
        private readonly Dictionary<string, Type> types;

        public NamedTypeFactory(params Type[] types)
        {
            // Lookup by name ignores case. Two types with the same component name would make
            // ToDictionary throw.
            this.types = types.ToDictionary(t => t.ComponentName(), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Create ignores the registered names and instantiates TService directly, which needs a
        /// public parameterless constructor.
        /// </summary>
        public TService Create<TService>() => (TService)Activator.CreateInstance(typeof(TService));

        /// <summary>
        /// An id that was never registered throws KeyNotFoundException from the dictionary.
        /// </summary>
        public TService GetById<TService>(string id) => (TService)Activator.CreateInstance(this.types[id]);

        public void Release<TService>(TService instance)
        {
        }
    }

    public class SequenceTests
    {
        private readonly VirtualDevice device = new VirtualDevice();
        private readonly ConfigurableSequenceCollection sequences;

        public SequenceTests()
        {
            var broker = new TransactionBroker(new NamedTypeFactory(typeof(TestResetSequence), typeof(FailingSetupSequence)), null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());
            ((DeviceParameterCollection)this.device.Parameters).Add(new VirtualParameter<int>("Resets", "resets", 0));
            this.sequences = (ConfigurableSequenceCollection)this.device.Sequences;
            // Three references are passed, but only Reset and Setup have a registered type. The
            // test below expects exactly two sequences.
            this.sequences.InitSequences(this.device, new[]
            {
                new DeviceSequenceReference { Id = DeviceSequenceId.Reset, Name = "Reset" },
                new DeviceSequenceReference { Id = DeviceSequenceId.Setup, Name = "Setup" },
                new DeviceSequenceReference { Name = "NotRegistered" },
            });
        }

        [Fact]
        public void SequenceIsFoundByNameAndRoleAndRunsAgainstItsDevice()
        {
            // "@Reset" finds the sequence by name, and the role lookup returns the same instance.
            Assert.True(this.sequences.TryGetSequence("@Reset", out var byName));
            Assert.True(this.sequences.TryGetSequence(DeviceSequenceId.Reset, out var byRole));
            Assert.Same(byName, byRole);
            Assert.Same(this.device, byName.Context);
            Assert.False(this.sequences.IsSupported(DeviceSequenceId.ApplySettings));
            Assert.Equal(2, this.sequences.Count());

            byName.Command.Execute(null);
            // TryThrow raises any error the run recorded, so a failing sequence stops the test
            // here.
            byName.TryThrow();

            Assert.Equal(1, this.device.Parameters["virtual-parameter-resets"].Data);
        }

        [Fact]
        public void FailingSequenceReportsItsErrorThroughTryThrowAndSequenceError()
        {
            var errors = new List<TransactionEventArgs>();
            this.sequences.SequenceError += (s, e) => errors.Add(e);
            this.sequences.TryGetSequence(DeviceSequenceId.Setup, out var setup);

            // Executing does not throw. The error arrives once through SequenceError and is thrown
            // only when TryThrow is called.
            setup.Command.Execute(null);

            Assert.Single(errors);
            Assert.Throws<DortaTor.Csa.Exceptions.Exception<TransactionExceptionArgs>>(() => setup.TryThrow());
            Assert.Contains(setup.Validation.SafeValidationMessages, m => m.Message == "no board");
        }

        [Fact]
        public void SequencePropertyIsConfiguredByNameOnlyWhenItExistsAndTheValueConverts()
        {
            var sequence = new TestResetSequence();

            // "sequenceId" in lower case still matches SequenceId, and the text "Setup" is
            // converted to the enum value.
            Assert.True(sequence.TryConfigure("sequenceId", "Setup"));
            Assert.Equal(DeviceSequenceId.Setup, sequence.SequenceId);
            Assert.False(sequence.TryConfigure("NoSuchProperty", 1));
            // The property exists but the text does not convert, so the call returns false and
            // SequenceId keeps Setup.
            Assert.False(sequence.TryConfigure("SequenceId", "not a sequence"));
            Assert.Equal(DeviceSequenceId.Setup, sequence.SequenceId);
        }
    }
}

/*
 * Checks the text request path and script editing hints. RequestExecutor takes a line such as RUN
 * @\Board:GetParameterState(...), finds the device by its path in the ObjectStore, has the broker
 * create the named transaction and returns the answer as text. DefaultScriptParser splits such a
 * call into name and argument text. The two autocomplete providers return a method signature and
 * the offsets of the argument under the cursor. Only GetParameterStateTransaction is registered
 * with the broker.
 */
using System;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Remoting;
using DortaTor.Csa.Evaluation.Transactions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.Tests
{
    /// <summary>
    /// A device that can be named, as boards are in the object tree.
    /// </summary>
    internal sealed class NamedDevice : VirtualDevice
    {
        public NamedDevice(string name)
        {
            // Renaming is allowed before the name is assigned. Board then becomes the path segment
            // \Board used in requests.
            this.AllowsRename = true;
            this.Name = name;
        }
    }

    public class RemotingTests
    {
        private readonly RequestExecutor executor;

        public RemotingTests()
        {
            var broker = new TransactionBroker(new NamedTypeFactory(typeof(GetParameterStateTransaction)), null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());
            var store = new ObjectStore();
            var board = new NamedDevice("Board");
            ((DeviceParameterCollection)board.Parameters).Add(new VirtualParameter<decimal>("Frequency", "freq", 122.88m));
            store.AddAsChild(board);
            this.executor = new RequestExecutor(broker, store, new DefaultScriptParser());
        }

        [Fact]
        public void RunRequestReadsAParameterOfTheDeviceAtItsPath()
        {
            var answer = this.executor.ProcessRequest(1, @"RUN @\Board:GetParameterState(virtual-parameter-freq)");

            // The answer is plain text holding both the parameter's value and its id.
            Assert.Contains("122.88", answer);
            Assert.Contains("virtual-parameter-freq", answer);
        }

        [Fact]
        public void UnknownCommandIsAnsweredWithAnError()
        {
            var answer = this.executor.ProcessRequest(1, "JUMP");

            // An unknown command yields this exact text, with the command quoted, rather than an
            // exception.
            Assert.Equal("ERROR> Unrecognized command \"JUMP\".", answer);
        }

        [Fact]
        public void CallWithEmptyBracketsHasNoArguments()
        {
            new DefaultScriptParser().TryParse(@"@\Board:GetParameterState()", out var name, out _, out var data, out _);

            Assert.Equal("GetParameterState", name);
            // Empty brackets give an empty string for the argument data.
            Assert.Equal(string.Empty, data);
        }

        [Fact]
        public void ClientCallWithNestedCallsKeepsItsArgumentCount()
        {
            var provider = new TransactionParameterAutoCompleteProvider();
            var expression = "client.AddCustomSpur(name, max(1e9, float(f)), 3)";

            // "client.AddCustomSpur(" ends at index 20, so position 23 falls inside name, the
            // first argument. The commas inside max(...) must not change which signature is found.
            Assert.True(provider.HasOptions(expression, 23, "Python"));
            var signature = provider.Options.First();
            Assert.Equal("AddCustomSpur(String settingsId, String spurName, String spurFrequency)", signature);
            // HighlightStart and HighlightEnd are character offsets into the signature, with the
            // end exclusive. Here they span the first parameter.
            Assert.Equal("String settingsId", signature.Substring(provider.HighlightStart, provider.HighlightEnd - provider.HighlightStart));
        }

        [Fact]
        public void CallAtTheStartOfTheLineGetsItsParameterHint()
        {
            var provider = new ContextParameterAutoCompleteListProvider(new DefaultScriptParser(), new ObjectStore());

            // Position 5 is just inside the opening quote of the first argument. The bracket is
            // still open, and the call is at the very start of the line.
            Assert.True(provider.HasOptions("Run(\"Reset\"", 5, "Python"));
            var signature = provider.Options.First();
            Assert.Equal("Run(String request)", signature);
            Assert.Equal("String request", signature.Substring(provider.HighlightStart, provider.HighlightEnd - provider.HighlightStart));
        }
    }
}

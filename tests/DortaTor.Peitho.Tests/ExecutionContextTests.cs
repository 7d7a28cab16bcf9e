/*
 * Checks how execution contexts resolve settings: a child reads each value from its parent until
 * it sets its own, TrackParentValues drops a child's own values, and a root built from a child
 * copies what the child resolves. The last two facts drive HandleServerResult through a small
 * subclass to see what each error handler does with the server's code.
 */
namespace DortaTor.Peitho.Tests
{
    using System;
    using System.Net;
    using DortaTor.Hermes.Transports;
    using Xunit;

    public class ExecutionContextTests
    {
        /// <summary>A device context as a generated client derives it: it calls HandleServerResult with the server's code.</summary>
        private class DeviceContext : RootExecutionContext
        {
            public DeviceContext(IPEndPoint endPoint) : base(endPoint) { }

            public void Call(int result) => this.HandleServerResult(result);
        }

        /// <summary>
        /// A FeatureSet built on a context acts as that context's child, which the
        /// TrackParentValues fact relies on.
        /// </summary>
        private class Features : FeatureSet
        {
            public Features(ExecutionContextBase deviceContext) : base(deviceContext) { }
        }

        /// <summary>
        /// Shared by reference, so the Same assertions can tell an inherited end point from a copy.
        /// </summary>
        private static readonly IPEndPoint Local = new IPEndPoint(IPAddress.Loopback, 5000);

        [Fact]
        public void ChildInheritsFromParentUntilItSetsItsOwnValue()
        {
            var root = new RootExecutionContext(Local) { Transport = new HermesNullTransport(null, 60) };
            var child = new ChildExecutionContext(root);

            Assert.Same(Local, child.IPEndPoint);
            Assert.Same(root.Transport, child.Transport);
            // 10000 and a ServerExceptionThrower are what the child reads when neither it nor the
            // root has set them.
            Assert.Equal(10000, child.Timeout_ms);
            Assert.IsType<ServerExceptionThrower>(child.ErrorHandler);

            // The child's own value wins: it stays 50 after the root is changed to 20.
            child.Timeout_ms = 50;
            root.Timeout_ms = 20;
            Assert.Equal(50, child.Timeout_ms);
            Assert.False(child.IsRoot);
        }

        [Fact]
        public void TrackParentValuesDropsCopiedValuesOfAChildOnly()
        {
            var root = new RootExecutionContext(Local);
            var child = new Features(root) { IPEndPoint = new IPEndPoint(IPAddress.Loopback, 6000), Logger = new EmptyLogger() };

            // Called on the root as well, where it leaves the end point given to the constructor
            // in place.
            child.TrackParentValues();
            root.TrackParentValues();

            Assert.Same(Local, child.IPEndPoint);
            Assert.Same(root.Logger, child.Logger);
            Assert.Same(Local, root.IPEndPoint);
        }

        [Fact]
        public void RootCopyTakesTheResolvedValuesOfAChild()
        {
            var root = new RootExecutionContext(Local) { Timeout_ms = 77 };
            var child = new ChildExecutionContext(root);

            // The copy takes 77 from the chain when it is built, so the later change of the root
            // to 1 does not reach it.
            var copy = new RootExecutionContext(child);
            root.Timeout_ms = 1;

            Assert.Equal(77, copy.Timeout_ms);
            Assert.Same(root.ErrorRetriever, copy.ErrorRetriever);
            Assert.True(copy.IsRoot);
        }

        [Fact]
        public void NonZeroServerResultThrowsServerExceptionWithTheCode()
        {
            var device = new DeviceContext(Local);

            // Code 0 passes without a throw. A non-zero code, here -5, goes to the default handler
            // and comes back as a ServerException that carries it.
            device.Call(0);
            var ex = Assert.Throws<ServerException>(() => device.Call(-5));

            Assert.Equal(-5, ex.ErrorCode);
            Assert.Equal("The server returned an error code of -5.", ex.Message);
        }

        [Fact]
        public void EmptyErrorHandlerSwallowsServerErrors()
        {
            var device = new DeviceContext(Local) { ErrorHandler = new EmptyErrorHandler() };

            device.Call(3);

            // For code 0 the creator returns null, and swallowing the error leaves nothing in the
            // logger either.
            Assert.Null(new ServerExceptionCreator().RetrieveException(0, device));
            Assert.Empty(device.Logger.Log);
        }
    }
}

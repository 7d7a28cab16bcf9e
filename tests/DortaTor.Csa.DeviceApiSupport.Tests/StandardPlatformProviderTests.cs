/*
 * Drives StandardPlatformProvider end to end against StandInPlatformServer. GenericPlatformFactory
 * supplies every factory that PlatformProviderServices bundles. The provider connects through a
 * TCP, serial or null resource provider, builds GenericPlatform from the id "generic", and reports
 * failures to a validation message provider. The tests check connection state, the PlatformChanged
 * count, the transport after connect and disconnect, reconnecting over a serial line, virtual
 * mode, the empty updater and a connect that fails.
 */
using System;
using System.IO.Ports;
using System.Linq;
using DortaTor.Csa.DeviceApiSupport.Factories;
using DortaTor.Csa.DeviceApiSupport.Resources;
using DortaTor.Csa.DeviceApiSupport.ServerManagers;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Validation;
using DortaTor.EvalClient;
using DortaTor.EvalClient.Tests;
using DortaTor.Hermes.Transports;
using DortaTor.Peitho;
using Xunit;

namespace DortaTor.Csa.DeviceApiSupport.Tests
{
    /// <summary>
    /// Hands out the generic platform by client type id, as the client assemblies' factory does.
    /// </summary>
    internal sealed class GenericPlatformFactory : IClientFactory<BasePlatform>, IClientFactory<BaseBoard>,
        IServerManagerFactory, ITypeFactory<IClientInitializer>, ITypeFactory<IPlatformUpdater>
    {
        /// <summary>
        /// Only the id "generic" yields a platform; any other id throws ComponentCreationException.
        /// </summary>
        public BasePlatform GetById(string id, ExecutionContextBase executionContext) =>
            id == "generic" ? new GenericPlatform(executionContext, this) : throw new ComponentCreationException(id);
        /// <summary>
        /// Boards, server managers, client initializers and updaters are never created by this
        /// factory: each GetById for them throws ComponentCreationException whatever the id.
        /// </summary>
        BaseBoard IClientFactory<BaseBoard>.GetById(string id, ExecutionContextBase executionContext) => throw new ComponentCreationException(id);
        public ServerManagerBase GetById(string id, ServerResourceProviderBase serverResourceProvider, PlatformProperties platformProperties) => throw new ComponentCreationException(id);
        IClientInitializer ITypeFactory<IClientInitializer>.GetById(string id) => throw new ComponentCreationException(id);
        IPlatformUpdater ITypeFactory<IPlatformUpdater>.GetById(string id) => throw new ComponentCreationException(id);
        /// <summary>
        /// Platforms and boards are disposed on release; the other Release members do nothing,
        /// since this factory creates none of those kinds.
        /// </summary>
        public void Release(BasePlatform instance) => instance.Dispose();
        public void Release(BaseBoard instance) => instance.Dispose();
        public void Release(ServerManagerBase instance) { }
        public void Release(IClientInitializer instance) { }
        public void Release(IPlatformUpdater instance) { }

        /// <summary>
        /// A single factory instance backs PlatformBuilder and all three extension points, so every
        /// lookup goes through the GetById members above.
        /// </summary>
        public static PlatformProviderServices Services()
        {
            var factory = new GenericPlatformFactory();
            return new PlatformProviderServices(new PlatformBuilder(factory), new PlatformPropertiesManager(),
                new ServerManagerExtensionPoint(factory), new ClientInitializerExtensionPoint(factory), new PlatformUpdaterExtensionPoint(factory));
        }
    }

    public class StandardPlatformProviderTests
    {
        /// <summary>
        /// Each provider gets a message provider opened under a new Guid name.
        /// </summary>
        private static StandardPlatformProvider Provider(ServerResourceProviderBase resources) =>
            new StandardPlatformProvider(GenericPlatformFactory.Services(), resources, ValidationMessageService.OpenProvider(Guid.NewGuid().ToString()));

        [Fact]
        public void ConnectsOverTcpToThePlatformServerAndDisconnects()
        {
            using (var server = new StandInPlatformServer())
            {
                // The URI carries the port the server was given, and "generic" is the only
                // platform id the factory accepts.
                var provider = Provider(new TcpResourceProvider(new Uri("tcp://127.0.0.1:" + server.EndPoint.Port), "generic"));
                var changes = 0;
                provider.PlatformChanged += (s, e) => changes++;

                provider.Connect();

                Assert.True(provider.IsConnected);
                // One Connect raises PlatformChanged exactly once.
                Assert.Equal(1, changes);
                Assert.IsType<GenericPlatform>(provider.PlatformWrapper.Client);
                Assert.Equal("generic", provider.PlatformWrapper.Client.Identify());

                provider.Disconnect();

                Assert.False(provider.IsConnected);
                // After Disconnect the platform stays on the wrapper, but its transport is now
                // HermesNullTransport.
                Assert.IsType<HermesNullTransport>(provider.PlatformWrapper.Client.Transport);
            }
        }

        [Fact]
        public void ConnectsOverASerialLineAndOpensThePortAgainAfterADisconnect()
        {
            using (var server = new StandInPlatformServer())
            using (var line = new PtyPlatform(server.EndPoint))
            {
                // PtyPlatform exposes the serial line under PortName, and 115200 is the baud rate
                // given to SerialPort.
                var provider = Provider(new SerialResourceProvider(new SerialPort(line.PortName, 115200), "generic"));

                provider.Connect();

                Assert.True(provider.IsConnected);
                Assert.IsType<HermesSerialPortTransport>(provider.PlatformWrapper.Client.Transport);
                Assert.Equal("generic", provider.PlatformWrapper.Client.Identify());

                provider.Disconnect();
                // Connecting again after Disconnect has to reopen the same SerialPort, and the
                // platform identifies itself again.
                provider.Connect();

                Assert.True(provider.IsConnected);
                Assert.Equal("generic", provider.PlatformWrapper.Client.Identify());
            }
        }

        [Fact]
        public void VirtualModeBuildsThePlatformByIdOnTheNullTransport()
        {
            var provider = Provider(new NullResourceProvider("generic"));
            // Virtual mode is set before Connect, and no server runs in this test, yet the
            // platform is still built by id on HermesNullTransport.
            provider.IsVirtualMode = true;

            provider.Connect();

            Assert.True(provider.IsConnected);
            Assert.IsType<GenericPlatform>(provider.PlatformWrapper.Client);
            Assert.IsType<HermesNullTransport>(provider.PlatformWrapper.Client.Transport);
        }

        [Fact]
        public void TheEmptyUpdaterAppliesNothingAndAsksForNoRestart()
        {
            var provider = Provider(new NullResourceProvider("generic"));
            provider.IsVirtualMode = true;
            provider.Connect();

            // The updater answers through its out parameter, where false means no platform restart
            // is required.
            new EmptyPlatformUpdater().UpdatePlatform(provider.PlatformWrapper, out bool restartRequired);

            Assert.False(restartRequired);
        }

        [Fact]
        public void AFailedConnectLeavesOneErrorMessageAndNoPlatform()
        {
            int port;
            // The server is disposed straight away and only its port is kept, so nothing is
            // listening there when Connect runs.
            using (var server = new StandInPlatformServer()) port = server.EndPoint.Port;
            var messages = ValidationMessageService.OpenProvider(Guid.NewGuid().ToString());
            var provider = new StandardPlatformProvider(GenericPlatformFactory.Services(), new TcpResourceProvider(new Uri("tcp://127.0.0.1:" + port), "generic"), messages);

            // Connect is called twice, and the Single assertion below shows that the two failures
            // leave only one error message.
            provider.Connect();
            provider.Connect();

            Assert.False(provider.IsConnected);
            // After the failed connect, PlatformWrapper is null.
            Assert.Null(provider.PlatformWrapper);
            Assert.Equal(ValidationMessageType.Error, messages.SafeValidationMessages.Single().MessageType);
        }
    }
}

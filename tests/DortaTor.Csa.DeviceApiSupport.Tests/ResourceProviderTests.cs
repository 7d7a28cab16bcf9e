/*
 * Covers two resource providers from the outside: the client connection code they write for
 * exported scripts, and how IsMatch compares providers. A TCP provider writes its URI's host and
 * port into the script. A NullResourceProvider writes 'HOST' as the address. An unsupported script
 * extension is refused as soon as the code provider is asked for.
 */
using System;
using System.Text;
using DortaTor.Csa.DeviceApiSupport.Resources;
using Xunit;

namespace DortaTor.Csa.DeviceApiSupport.Tests
{
    public class ResourceProviderTests
    {
        [Fact]
        public void ExportedScriptsConnectToTheProvidersAddressOrToPlaceholdersInVirtualMode()
        {
            var properties = new PlatformProperties { Server = new ServerProperties { Name = "server", DestinationPath = "/opt/server" } };
            var tcp = new StringBuilder();
            var virtualMode = new StringBuilder();

            new TcpResourceProvider(new Uri("tcp://127.0.0.1:5025"), "generic").CreateClientConnectionCodeProvider(".py", properties).WriteClientConnectionCode(tcp);
            new NullResourceProvider("generic").CreateClientConnectionCodeProvider(".m", properties).WriteClientConnectionCode(virtualMode);

            Assert.Contains("ipAddress = '127.0.0.1'", tcp.ToString());
            Assert.Contains("portNumber = '5025'", tcp.ToString());
            Assert.Contains("ipAddress = 'HOST'", virtualMode.ToString());
            // The refusal for .c comes from CreateClientConnectionCodeProvider itself, before any
            // code is written.
            Assert.Throws<InvalidOperationException>(() => new TcpResourceProvider(new Uri("tcp://127.0.0.1:5025"), "generic").CreateClientConnectionCodeProvider(".c", properties));
        }

        [Fact]
        public void ProvidersMatchOnAddressAndPlatformId()
        {
            var provider = new TcpResourceProvider(new Uri("tcp://127.0.0.1:5025"), "generic");

            Assert.True(provider.IsMatch(new TcpResourceProvider(new Uri("tcp://127.0.0.1:5025"), "generic")));
            Assert.False(provider.IsMatch(new TcpResourceProvider(new Uri("tcp://127.0.0.1:5025"), "other")));
            Assert.False(provider.IsMatch(new TcpResourceProvider(new Uri("tcp://127.0.0.1:5026"), "generic")));
            // A NullResourceProvider does not match another one even when both have the same
            // platform id, unlike two TCP providers with equal address and id.
            Assert.False(new NullResourceProvider("generic").IsMatch(new NullResourceProvider("generic")));
        }
    }
}

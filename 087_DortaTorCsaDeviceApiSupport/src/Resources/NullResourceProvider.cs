/*
 * Supplies a hardware-free connection whose transport is an in-memory HermesNullTransport and
 * whose address is unique per instance. It builds Python or MATLAB connection-code providers from
 * the platform's server settings with fixed credentials. It also defines
 * EmptyClientConnectionCodeProvider, a code provider that writes nothing and adds no assemblies or
 * namespaces, which SerialResourceProvider returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Hermes;
using DortaTor.Hermes.Transports;
using DortaTor.Rosetta.Core;
using System.Text;
using DortaTor.Rosetta.CodeProviders;

namespace DortaTor.Csa.DeviceApiSupport.Resources
{
    public sealed class NullResourceProvider : ServerResourceProviderBase, ICredentialProvider
    {
        const string UsernameConst = "root";
        const string PasswordConst = "<password>";

        public NullResourceProvider(string platformId) : base("NULL", ControllerAttachmentCategory.Virtual, platformId)
        {
            // A fresh GUID per instance means the base IsMatch, which compares addresses, does not
            // treat two separate instances as the same resource.
            HardwareAddress = "VIRTUAL-" + Guid.NewGuid().ToString(); //Dummy address so that it will not conflict with other serial port addresses.
        }

        public override string HardwareAddress { get; }

        public string Username => UsernameConst;

        public string Password => PasswordConst;

        public override IHermesTransport CreateTransport()
        {
            // Each call builds a new transport with its own client and buffer manager; nothing is
            // shared between calls.
            return new HermesNullTransport(new HermesClient(
                new HermesBufferManager(1024u, 1073741824u, 60)), 60);
        }
        protected override IClientConnectionCodeProvider DoCreateClientConnectionCodeProvider(string fileExtension, PlatformProperties platformProperties)
        {
            // The string switch is case-sensitive, so ".PY" reaches the default and throws
            // InvalidOperationException; both code providers receive the literal texts HOST and
            // PORT in the host and port positions.
            switch (fileExtension)
            {
                case ".py":
                    return new PythonTcpClientConnectionCodeProvider("HOST", this.Username, this.Password, platformProperties.Server.DestinationPath,
                        platformProperties.Server.Name, "PORT");
                case ".m":
                    return new MatlabTcpClientConnectionCodeProvider("HOST", this.Username, this.Password, platformProperties.Server.DestinationPath,
                        platformProperties.Server.Name, "PORT");
                default:
                    throw new InvalidOperationException();
            }
        }
    }
    internal class EmptyClientConnectionCodeProvider : IClientConnectionCodeProvider
    {
        public void WriteClientConnectionCode(StringBuilder builder)
        {
            
        }

        public void WriteCloseoutCode(StringBuilder builder)
        {
        }

        public IEnumerable<Assembly> GetAssemblies() => Enumerable.Empty<Assembly>();

        public IEnumerable<string> GetNamespaces() => Enumerable.Empty<string>();
    }
}

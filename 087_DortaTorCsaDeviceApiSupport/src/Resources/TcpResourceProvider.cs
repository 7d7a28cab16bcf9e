/*
 * Describes a platform reached over TCP at a given URI. The host and port form the hardware
 * address used both for matching providers and for opening the default TCP transport. The same
 * host and port, fixed credentials and the platform's server path and name go into Python or
 * MATLAB connection-code providers.
 */
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Hermes;
using System;
using DortaTor.EvalClient;
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.CodeProviders;

namespace DortaTor.Csa.DeviceApiSupport.Resources
{
    public sealed class TcpResourceProvider : ServerResourceProviderBase, ICredentialProvider
    {
        const string UsernameConst = "root";
        const string PasswordConst = "<password>";
        public TcpResourceProvider(Uri serverUri, string platformId)
            : base("TCP", ControllerAttachmentCategory.Network, platformId)
        {
            serverUri.AssertNotNull("serverUri");
            this.ServerUri = serverUri;
            // Example: a URI with host "evalboard" and port 5000 gives "evalboard:5000"; a URI
            // without an explicit port uses the scheme's default, such as 80 for http.
            this.HardwareAddress = String.Format("{0}:{1}", serverUri.Host, serverUri.Port);
        }
        public override string HardwareAddress { get; }
        /// <summary>
        /// Gets the server URI.
        /// </summary>
        /// <value>The server URI.</value>
        public Uri ServerUri { get; }
        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <value>The username.</value>
        public string Username => UsernameConst;
        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password => PasswordConst;

        public override IHermesTransport CreateTransport()
        {
            // The transport is opened from the host:port string, so the path or scheme of
            // ServerUri does not affect the connection.
            return Transports.CreateDefaultTcpTransport(this.HardwareAddress, 0);
        }
        protected override IClientConnectionCodeProvider DoCreateClientConnectionCodeProvider(string fileExtension, PlatformProperties platformProperties)
        {
            // Only ".py" and ".m", matched case-sensitively, are supported; any other extension
            // throws InvalidOperationException.
            switch (fileExtension)
            {
                case ".py":
                    return new PythonTcpClientConnectionCodeProvider(this.ServerUri.Host, this.Username, this.Password, platformProperties.Server.DestinationPath,
                       platformProperties.Server.Name, this.ServerUri.Port.ToString());
                case ".m":
                    return new MatlabTcpClientConnectionCodeProvider(this.ServerUri.Host, this.Username, this.Password, platformProperties.Server.DestinationPath,
                        platformProperties.Server.Name, this.ServerUri.Port.ToString());
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}

/*
 * Connects to a platform over a serial port supplied by the caller. The port name serves as the
 * hardware address, so the base IsMatch compares port names case-insensitively, and no client
 * connection code is produced for any file extension.
 */
using System.IO.Ports;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Hermes;
using DortaTor.Hermes.Transports;
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.CodeProviders;

namespace DortaTor.Csa.DeviceApiSupport.Resources
{
    public sealed class SerialResourceProvider : ServerResourceProviderBase
    {
        // Fields
        private readonly SerialPort port;
        // Constructor(s)
        public SerialResourceProvider(SerialPort port, string platformId)
            : base("Serial", ControllerAttachmentCategory.Comm, platformId)
        {
            port.AssertNotNull("port");
            this.port = port;
        }
        // Properties
        public override string HardwareAddress => port.PortName;

        // Methods
        public override IHermesTransport CreateTransport()
        {
            // The port is opened on every call; SerialPort.Open throws InvalidOperationException
            // if the port is still open from an earlier call.
            this.port.Open(); 
            return new HermesSerialPortTransport(this.port);
        }
        protected override IClientConnectionCodeProvider DoCreateClientConnectionCodeProvider(string fileExtension, PlatformProperties platformProperties)
        {
            return new EmptyClientConnectionCodeProvider();
        }
    }
}

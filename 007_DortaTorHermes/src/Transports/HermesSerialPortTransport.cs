using System.IO;
using System.IO.Ports;

namespace DortaTor.Hermes.Transports
{
    /// <summary>
    /// Transport over an open serial port; disposing it closes the port.
    /// </summary>
    public class HermesSerialPortTransport : HermesTransport
    {
        private readonly SerialPort port;

        public HermesSerialPortTransport(SerialPort port)
        {
            this.port = port;
        }

        protected override bool IsReady => port.IsOpen;

        protected override Stream GetStream() => port.BaseStream;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                port.Close();
            }
        }
    }
}

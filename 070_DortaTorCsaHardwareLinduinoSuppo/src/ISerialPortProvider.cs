using System.IO.Ports;

namespace DortaTor.Csa.Hardware.LinduinoSupport
{
    /// <summary>
    /// Defines the minimum required for a target device to use the SerialPortConfiguration
    /// </summary>
    public interface ISerialPortProvider
    {
        /// <summary>
        /// The current (opened) port.
        /// </summary>
        SerialPort Port { get; }
        /// <summary>
        /// The transfer buffer size of the target device.
        /// </summary>
        int NativeBufferSize { get; }
    }
}

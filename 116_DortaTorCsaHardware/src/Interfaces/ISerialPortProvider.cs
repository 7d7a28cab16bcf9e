/*
 * Exposes a System.IO.Ports serial port together with a native buffer size.
 */
using System.IO.Ports;

namespace DortaTor.Csa.Hardware.Interfaces
{
    public interface ISerialPortProvider
    {
        SerialPort Port { get; }
        int NativeBufferSize { get; }
    }
}

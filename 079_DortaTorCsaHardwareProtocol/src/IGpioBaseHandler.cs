using DortaTor.Csa.Config;
using System.Numerics;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// Base interface to define general purpose input output
    /// </summary>
    public interface IGpioBaseHandler : IConfigurable
    {
        int Port { get; set; }
        /// <summary>
        /// PortMask is a BigInteger, so ports wider than 64 pins can still be masked in one value.
        /// </summary>
        BigInteger PortMask { get; set; }
    }
}

/*
 * Defines GPIO handler contracts: a configurable base with a port number and a BigInteger mask,
 * extended by one handler for data and toggle, and one for output direction.
 */
using DortaTor.Csa.Config;
using System.Runtime;
using System.Numerics;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// Base gpio api
    /// </summary>
    public interface IGpioBaseHandler : IConfigurable
    {
        int Port { get; set; }
        BigInteger PortMask { get; set; }
    }

    public interface IGpioWriteHandler : IGpioBaseHandler
    {
        BigInteger Data { get; set; }
        bool Toggle { get; set; }
    }

    public interface IGpioDirectionHandler : IGpioBaseHandler
    {
        bool AsOutput { get; set; }
    }
}

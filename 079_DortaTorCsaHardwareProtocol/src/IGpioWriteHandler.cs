/*
 * Adds the output data and toggle flag to a GPIO port write.
 */
using DortaTor.Csa.Config;
using System.Numerics;
namespace DortaTor.Csa.Hardware.Protocol
{
    public interface IGpioWriteHandler : IGpioBaseHandler, IConfigurable
    {
        BigInteger Data { get; set; }

        bool Toggle { set; get; }
    }
}

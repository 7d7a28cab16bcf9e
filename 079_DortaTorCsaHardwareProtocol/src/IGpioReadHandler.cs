using DortaTor.Csa.Config;
using DortaTor.Csa.Transactions;
using System.Numerics;

namespace DortaTor.Csa.Hardware.Protocol
{
    /// <summary>
    /// Interface to read the value of a port's pins
    /// </summary>
    public interface IGpioReadHandler : IGpioBaseHandler, IConfigurable, ITransactionResult<BigInteger>
    {
    }
}

/*
 * Reads the port's pins and keeps only those in the mask, returned as the transaction result and,
 * for scripts, as two hex digits.
 */
using System.Numerics;

using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Reads the masked pins of the SDP's GPIO port.
    /// </summary>
    [ContextName(typeof(IGpioReadHandler))]
    public class CsaGpioReadHandler : CsaGpioBaseHandler, IGpioReadHandler
    {
        private BigInteger readData;

        BigInteger ITransactionResult<BigInteger>.Result => this.readData;

        public IResponseItem GetResult()
        {
            return new SingleValueResultItem(StringExtensions.FormatCurrent("{0:x2}", this.readData));
        }

        protected override void DoProtocolOperation()
        {
            byte data;
            this.Gpio.dataRead(out data);
            // Pins reading 0xB6 under mask 0x0F give 0x06, which GetResult formats as "06".
            this.readData = data & (byte)(this.PortMask & 0xFF);
        }
    }
}

/*
 * Reads one GPIO port byte through the driver handle and keeps only the bits set in the low byte
 * of PortMask. It exposes that value both as a BigInteger transaction result and as two-digit
 * lowercase hex text.
 */
namespace DortaTor.Csa.Hardware.ClockSupport.Protocol
{
    using System.Numerics;
    using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// GPIO Read
    /// </summary>
    [ContextName(typeof(IGpioReadHandler))]
    public class ClockGpioReadHandler : ClockGpioBaseHandler, IGpioReadHandler
    {
        private BigInteger readData = 0;

        BigInteger ITransactionResult<BigInteger>.Result => this.readData;

        /// <inheritdoc/>
        public IResponseItem GetResult()
        {
            return new SingleValueResultItem(StringExtensions.FormatCurrent("{0:x2}", this.readData));
        }

        /// <inheritdoc/>
        protected override void DoProtocolOperation()
        {
            byte pm = (byte)(this.PortMask & 0xFF);
            byte result = 0;
            result = RaldarenClockEval.GetPortValue(this.Handle, this.NativePort);
            // Example: the port reads 0xA5 and PortMask is 0x0F, so readData becomes 0x05 and
            // GetResult returns "05".
            this.readData = result & pm;
        }
    }
}

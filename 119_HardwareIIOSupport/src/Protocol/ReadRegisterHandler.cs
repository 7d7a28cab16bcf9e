/*
 * Reads one register at RegisterAddress from the Device inherited from RegisterHandlerBase and
 * returns the raw value as the transaction result.
 */
using DortaTor.Csa;
using DortaTor.Csa.Transactions;

namespace Hardware.IIOSupport.Protocol
{
    [ContextName("ReadRegisterHandler")]
    public class ReadRegisterHandler : RegisterHandlerBase, ITransactionResult<uint>
    {
        public uint Result { get; private set; }

        protected override void DoProtocolOperation()
        {
            this.Result = this.Device.ReadRegister(this.RegisterAddress);
        }
    }
}

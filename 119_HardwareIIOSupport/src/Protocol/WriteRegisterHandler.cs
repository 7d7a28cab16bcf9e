using DortaTor.Csa.Transactions;

namespace Hardware.IIOSupport.Protocol
{
    /// <summary>
    /// Implements a handler that interfaces with an IIO device.  This handler will write a register on the device
    /// and requires the device and register address as well as the value to write.
    /// </summary>
    [ContextName("WriteRegisterHandler")]
    public class WriteRegisterHandler : RegisterHandlerBase
    {
        /// <summary>
        /// The value to write to the device register.
        /// </summary>
        [TransactionProperties]
        public uint WriteValue { get; set; }

        /// <summary>
        /// Perform the write operation on the desired register.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            // The register address and value are passed straight to the device; any range check
            // belongs to the device object.
            Device.WriteRegister(RegisterAddress, WriteValue);
        }
    }
}

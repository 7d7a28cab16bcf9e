namespace DortaTor.Csa.Hardware.VirtualSupport.Protocol
{
    using System.Numerics;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Numerics;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// A transaction handler that writes the state of the pins on the selected port of the IO Expander, with support for toggling
    /// </summary>
    [ContextName(typeof(IGpioWriteHandler))]
    public class GpioWriteHandler : VirtualProtocolHandlerBase, IGpioWriteHandler
    {
        /// <summary>
        /// The GPIO port whos values are to be written to
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public int Port { get; set; }

        /// <summary>
        /// A mask of the pins to be written with either in toggle or direct mode
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true)]
        public BigInteger PortMask { get; set; }

        /// <summary>
        /// The bits that are to be written to the device
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = true)]
        public BigInteger Data { get; set; }

        /// <summary>
        /// Determines if the bits wrttien are to toggle the corrosponding pin or force the state
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3)]
        public bool Toggle { get; set; }

        /// <inheritdoc />
        protected override void OnLocked()
        {
        }

        /// <inheritdoc />
        protected override void OnUnlocking()
        {
        }

        /// <inheritdoc />
        protected override void DoVirtualProtocolOperation()
        {
            if (!Controller.TryGetInterface(out IVirtualControllerState state))
            {
                // Without the virtual state interface the write is silently skipped and no pin
                // changes.
                return;
            }

            // The mask is cut to the port width first so that the inverse mask below only clears
            // bits that belong to the port.
            int mask = (int)PortMask.GetBits(state.PortWidth - 1, 0);

            int masked = (int)(Data & mask);

            int newWriteData = (int)state.GetGpioState(Port);

            if (Toggle)
            {
                // In toggle mode a 1 in Data flips the pin and a 0 leaves it; with pins 0b1010,
                // mask 0b0011 and data 0b0001 the masked part becomes 0b0011.
                masked = (masked ^ newWriteData) & mask;
            }

            // Bits outside the mask keep their current state and only masked bits are replaced, so
            // with pins 0b1010, mask 0b0011 and direct data 0b0001 the port becomes 0b1001.
            state.SetGpioState(Port, (newWriteData & ~mask) | masked);
        }

        /// <inheritdoc />
        protected override void CreateValidators()
        {
        }
    }
}

namespace DortaTor.Csa.Hardware.VirtualSupport.Protocol
{
    using System.Numerics;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Numerics;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// A transaction handler that reads the value pins on the port of the IO Expander
    /// </summary>
    [ContextName(typeof(IGpioReadHandler))]
    public class GpioReadHandler : VirtualProtocolHandlerBase, IGpioReadHandler
    {
        /// <summary>
        /// Holds the read data
        /// </summary>
        private BigInteger readData = BigInteger.Zero;

        /// <summary>
        /// The GPIO port to be queried
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public int Port { get; set; }

        /// <summary>
        /// The bitmask that all inputs to be queried will have set to 1
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true)]
        public BigInteger PortMask { get; set; }

        /// <inheritdoc />
        BigInteger ITransactionResult<BigInteger>.Result => this.readData;

        /// <inheritdoc />
        public IResponseItem GetResult()
        {
            // The result is always formatted as uppercase hex with at least two digits, so a read
            // of 0x5 comes back as "05" and wider values are not truncated.
            return new SingleValueResultItem("{0:X2}".FormatCurrent(this.readData));
        }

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
                // Without the virtual state interface nothing is read and the result stays at its
                // previous value, zero on a new handler.
                return;
            }

            // Only the low PortWidth bits of the mask are kept; with a width of 8 a mask of 0x1FF
            // becomes 0xFF, so bits beyond the port never reach the pin state.
            int mask = (int)PortMask.GetBits(state.PortWidth - 1, 0);

            int darwbits = (int)state.GetGpioState(Port);

            // Pins outside the mask always read as zero, whatever their simulated level.
            this.readData = darwbits & mask;
        }

        /// <inheritdoc />
        protected override void CreateValidators()
        {
        }
    }
}

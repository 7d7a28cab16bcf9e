namespace DortaTor.Csa.Hardware.VirtualSupport.Protocol
{
    using System.Numerics;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// A transaction handler that changes selected GPIO of the selected port to be input or output
    /// </summary>
    [ContextName(typeof(IGpioDirectionHandler))]
    public class GpioDirectionHandler : VirtualProtocolHandlerBase, IGpioDirectionHandler
    {
        /// <summary>
        /// The GPIO port being interigated
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public int Port { get; set; }

        /// <summary>
        /// The bitmask of the Input Mask to set the byte to
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true)]
        public BigInteger PortMask { get; set; }

        /// <summary>
        /// A setting that specifies if the pins are to be inputs or outputs
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public bool AsOutput { get; set; }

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
        }

        /// <inheritdoc />
        protected override void CreateValidators()
        {
        }
    }
}

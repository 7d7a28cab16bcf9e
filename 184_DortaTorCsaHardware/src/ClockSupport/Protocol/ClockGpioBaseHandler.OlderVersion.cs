namespace DortaTor.Csa.Hardware.ClockSupport.Protocol
{
    using System.Numerics;
    using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;
    using DortaTor.Csa.Config;
    using DortaTor.Csa.Hardware.Protocol;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.Validation;

    /// <summary>
    /// Based class for GPIO operations
    /// </summary>
    public abstract class ClockGpioBaseHandler : ProtocolHandler, IGpioBaseHandler
    {
        private BigInteger portMask;
        private BigInteger data;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClockGpioBaseHandler"/> class.
        /// </summary>
        public ClockGpioBaseHandler()
        {
            // These fields are initialized but never read. The PortMask property is an
            // auto-property, so its default is 0, not 0xFF.
            this.data = 0xFF;
            this.portMask = 0xFF;
        }

        /// <summary>
        /// Gets or sets the handle to the device.
        /// </summary>
        protected int Handle { get; set; }

        /// <summary>
        /// Gets or sets the PortMask
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true)]
        public BigInteger PortMask { get; set; }

        /// <inheritdoc/>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public int NativePort { get; set; }

        /// <inheritdoc/>
        protected override void OnLocked()
        {
            // If the controller has no handle provider, the handle keeps its previous value, which
            // starts at 0 and becomes -1 after unlocking.
            if (this.Controller.TryGetInterface<DortaTor.Csa.Hardware.ClockSupport.DriverInterface.IDriverHandleProvider>(out DortaTor.Csa.Hardware.ClockSupport.DriverInterface.IDriverHandleProvider provider))
            {
                this.Handle = provider.LowLevelHandle;
            }
        }

        /// <inheritdoc/>
        protected override void OnUnlocking()
        {
            // The handle is reset while unlocking so that it is not kept after the lock ends.
            this.Handle = -1;
        }
    }
}

using System.Numerics;
using DortaTor.Csa.Config;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.ClockSupport.Protocol
{
    using System;

    using Csa.Evaluation;
    using Csa.Hardware.Protocol;
    using Csa.Validation;

    /// <summary>
    /// Support basic properties for ADC and DAC GPIO access
    /// </summary>
    public abstract class ClockGpioBaseHandler : ProtocolHandler, IGpioBaseHandler
    {
        private int port;
        
        /// <summary>
        /// Port to use (FX2 Port enum)
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public Int32 Port
        {
            get
            {  return port; }
            set
            {
                port = value;
            }
        }

        /// <summary>
        /// Port lines to use
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true)]
        public BigInteger PortMask { set; get; }

        /// <summary>
        /// Configure validation
        /// </summary>
        protected override void CreateValidators()
        {
            // A mask wider than 8 bits is coerced to its low byte, so 0x1F0 becomes 0xF0.
            base.ApplyValidator(() => PortMask, (ConfigurationItem item) =>
            {
                /* 
                 * convert to BigInteger 
                 */
                BigInteger pm = item.GetValue<BigInteger>();

                if ((pm & 0xFF) != pm)
                {
                    return new CoercedValidationResult("Port Mask value was out of range",
                        pm & 0xFF);
                }

                return ValidationResult.Success;
            });
        }

        /// <summary>
        /// Low-level driver handle of the controller.
        /// </summary>
        protected int Handle { get; set; }
        
        /// <summary>
        /// Work to be done after the RW object is locked.
        /// </summary>
        protected override void OnLocked()
        {
            IDriverHandleProvider protoLev;
            // If the controller does not provide IDriverHandleProvider, Handle keeps its previous
            // value.
            if (Controller.TryGetInterface<IDriverHandleProvider>(out protoLev))
            {
                this.Handle = protoLev.LowLevelHandle;
            }
        }
        
        /// <summary>
        /// Work to be done before RW object is closed.
        /// </summary>
        protected override void OnUnlocking()
        {
            // Reset so the handle is not used after the controller lock is released.
            this.Handle = -1;
        }
        /// <summary>
        /// Port is cast straight to FX2IOPort with no range check.
        /// </summary>
        protected FX2IOPort NativePort { get { return (FX2IOPort)port; } }
    }

}

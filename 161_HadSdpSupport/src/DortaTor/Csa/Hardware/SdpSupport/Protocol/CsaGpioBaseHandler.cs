/*
 * Shares the set-up of the GPIO handlers. Port and PortMask are scripted first, the GPIO
 * peripheral is made when the handler locks and dropped when it unlocks, and a PortMask with bits
 * above the low eight is coerced down to them.
 */
using System.Numerics;

using DortaTor.Csa.Config;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;

using sdpApi1;
using sdpApi1.Peripherals;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// The port and pin mask of the SDP's GPIO handlers (one 8-pin port), and its GPIO peripheral while locked.
    /// </summary>
    public abstract class CsaGpioBaseHandler : CsaHandlerBase<SdpBase>, IGpioBaseHandler
    {
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public int Port { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, ScriptBase16 = true)]
        public BigInteger PortMask { get; set; }

        protected IGpio Gpio { get; private set; }

        protected override void OnLocked()
        {
            base.OnLocked();
            IGpio gpio = null;
            // A new GPIO object is taken from the board at each lock, after the base has set the
            // board as Peripheral.
            this.Peripheral.newGpio(ref gpio);
            this.Gpio = gpio;
        }

        protected override void OnUnlocking()
        {
            base.OnUnlocking();
            this.Gpio = null;
        }

        protected override void CreateValidators()
        {
            this.ApplyValidator(() => this.PortMask, (ConfigurationItem item) =>
            {
                BigInteger mask = item.GetValue<BigInteger>();
                // A mask of 0x1F3 is coerced to 0xF3 with a warning; 0xF3 passes unchanged.
                return (mask & 0xFF) != mask ? new CoercedValidationResult("Port Mask value was out of range", mask & 0xFF) : ValidationResult.Success;
            });
        }
    }
}

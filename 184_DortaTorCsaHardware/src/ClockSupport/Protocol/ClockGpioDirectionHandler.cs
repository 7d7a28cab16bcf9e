using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Hardware.ClockSupport.DriverInterface;

namespace DortaTor.Csa.Hardware.ClockSupport.Protocol
{
    using System;

    /// <summary>
    /// Set specific direction (input or output) on specific GPIO port lines
    /// </summary>
    [ContextName(typeof(IGpioDirectionHandler))]
    public class ClockGpioDirectionHandler : ClockGpioBaseHandler, IGpioDirectionHandler
    {
        /// <summary>
        /// Port line direction specification to implement
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public Boolean AsOutput { get; set; }

        /// <summary>
        /// Apply the requested direction to the masked port lines.
        /// </summary>
        protected override void DoProtocolOperation()
        {
            byte orVal, newPortVal;
            // The explicit BigInteger-to-byte conversion throws OverflowException above 255, so
            // this relies on the validator's coercion.
            byte lclMask = (byte)PortMask;
            // A read-modify-write of the port configuration: only masked lines change. Example:
            // config 0x0F with mask 0x30 gives 0x3F as output and 0x0F as input.
            orVal = RaldarenClockEval.GetPortConfig(Handle, NativePort);
            if (AsOutput)
            {
                newPortVal = (byte)(orVal | lclMask);
            }
            else
            {
                newPortVal = (byte)(orVal & ~lclMask);
            }
            RaldarenClockEval.SetPortConfig(Handle, NativePort, newPortVal);
        }

    }
}

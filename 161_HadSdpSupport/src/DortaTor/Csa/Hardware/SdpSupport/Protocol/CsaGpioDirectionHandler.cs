/*
 * Sets the masked pins as outputs when AsOutput is set, otherwise as inputs.
 */
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Makes the masked pins of the SDP's GPIO port outputs or inputs.
    /// </summary>
    [ContextName(typeof(IGpioDirectionHandler))]
    public class CsaGpioDirectionHandler : CsaGpioBaseHandler, IGpioDirectionHandler
    {
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public bool AsOutput { get; set; }

        protected override void DoProtocolOperation()
        {
            // Only the low eight bits of the mask reach the port, so even a mask that escaped
            // validation is cut to eight pins.
            byte mask = (byte)(this.PortMask & 0xFF);
            if (this.AsOutput)
            {
                this.Gpio.configOutput(mask);
            }
            else
            {
                this.Gpio.configInput(mask);
            }
        }
    }
}

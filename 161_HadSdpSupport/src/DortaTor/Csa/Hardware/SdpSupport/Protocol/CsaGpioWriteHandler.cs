/*
 * Read-modify-write of the port: the current pin levels are read, the masked bits are replaced by
 * Data or flipped where Data is set, and the whole byte is written back.
 */
using System.Numerics;

using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Hardware.SdpSupport.Protocol
{
    /// <summary>
    /// Sets (or toggles) the masked pins of the SDP's GPIO port; the other pins keep their level.
    /// </summary>
    [ContextName(typeof(IGpioWriteHandler))]
    public class CsaGpioWriteHandler : CsaGpioBaseHandler, IGpioWriteHandler
    {
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = true)]
        public BigInteger Data { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 3)]
        public bool Toggle { get; set; }

        protected override void DoProtocolOperation()
        {
            byte mask = (byte)(this.PortMask & 0xFF);
            byte data = (byte)(this.Data & 0xFF);
            byte current;
            this.Gpio.dataRead(out current);
            // With current 0xA5, mask 0x0F and data 0x03, a set gives 0xA3 and a toggle gives
            // 0xA6; the high four pins stay as they were.
            byte next = this.Toggle ? (byte)(current ^ (data & mask)) : (byte)((current & ~mask) | (data & mask));
            this.Gpio.dataWrite(next);
        }
    }
}

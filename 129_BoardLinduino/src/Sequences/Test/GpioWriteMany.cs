/*
 * Test sequence that drives GPIO writes through one configured handler. It makes 100 writes
 * toggling bits 0–5 of port 0 all on and off, then 100 writes walking a single bit across those
 * six, then 100 writes toggling bit 0 of port 1.
 */
using System.Numerics;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.LinduinoSupport;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;

namespace Board.Linduino.Sequences.Test
{
    [ContextName("GpioWriteMany")]
    public class GpioWriteMany : DeviceSequenceTransaction
    {
        protected override void DoInvoke ()
        {
            var writer = Context.LookupHandler(StandardHandlerId.GpioWrite);
            writer.TryConfigure<IGpioWriteHandler>(
                w => w.Port = 0,
                w => w.PortMask = new BigInteger(0x3F),
                w => w.Toggle = false
            );
            for (var i = 0; i < 100; i++)
            {
                writer.Command.Execute("Data={0}".FormatInvariant(i % 2 != 0 ? 0x3F : 0));
            }
            for (var i = 0; i < 100; i++)
            {
                // i % 6 cycles 0..5, so Data goes 1, 2, 4, 8, 16, 32 and repeats, staying within
                // the 0x3F mask.
                writer.Command.Execute("Data={0}".FormatInvariant((1 << (i % 6))));
            }
            writer.TryConfigure<IGpioWriteHandler>(w => w.Port = 1,
                w => w.PortMask = new BigInteger(0x01));
            for (var i = 0; i < 100; i++)
            {
                writer.Command.Execute("Data={0}".FormatInvariant(i % 2 == 0 ? 0 : 1));
            }
        }
    }
}

/*
 * Test sequence that writes 64 16-bit words, the values 0 through 63, in one SPI transfer.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Transactions;

namespace Board.Linduino.Sequences.Test
{
    [ContextName("SpiWriteManyU16")]
    public class SpiWriteManyU16 : SpiWriteOne
    {
        public SpiWriteManyU16 ()
        {
            WriteCount = 64;
        }
        protected override void DoInvoke ()
        {
            var writeHandler = this.GetWriter();
            // Each value becomes two bytes in the machine's byte order, little-endian on typical
            // hardware, giving 128 bytes: 00 00, 01 00, ... 3F 00.
            var data = Enumerable.Range(0, 64).SelectMany(i => BitConverter.GetBytes((UInt16)i)).ToArray();
            writeHandler.TryConfigure<DortaTor.Csa.Hardware.Protocol.ISpiWriteHandler>(
                w => w.BitsPerTransfer = 16,
                w => w.WriteWordCount = 64,
                w => w.WriteBytes = data
                );
            TransactionManager.ExecuteTransaction(writeHandler);
            writeHandler.TryThrow();
        }
    }
}

/*
 * Runs the SpiWriteOne sequence with WriteCount set to 64.
 */
using DortaTor.Csa.Transactions;

namespace Board.Linduino.Sequences.Test
{
    [ContextName("SpiWriteMany")]
    public class SpiWriteMany : SpiWriteOne
    {
        public SpiWriteMany ()
        {
            WriteCount = 64;
        }
    }
}
